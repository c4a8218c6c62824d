/*
 * Checks the MathUtils helpers that remap, clamp, bound-test and round vectors, and the
 * Liang-Barsky routine that clips a segment to a rect and returns false when none of it lies
 * inside.
 */
using de.solbevan.ge.Plotter;
using UnityEngine;
using Xunit;

public class MathUtilsTests
{
	[Fact]
	public void HelpersRemapClampBoundAndRound()
	{
		Assert.Equal(50f, 5f.Remap(0, 10, 0, 100));
		Assert.Equal(new Vector2(-1, 50), new Vector2(0, 5).Remap(new Vector2(0, 0), new Vector2(2, 10), new Vector2(-1, 0), new Vector2(1, 100)));
		Assert.Equal(new Vector2(1, 0), new Vector2(4, -2).Clamp(new Vector2(0, 0), new Vector2(1, 1)));
		// A point on the edge, here x 1 of 0..1, counts as inside.
		Assert.False(new Vector2(1, 0).OutOfBounds(new Vector2(0, 0), new Vector2(1, 1)));
		Assert.True(new Vector2(0.5f, 1.01f).OutOfBounds(new Vector2(0, 0), new Vector2(1, 1)));
		Assert.Equal(new Vector2(2, -3), new Vector2(1.6f, -3.4f).RoundToInt());

		Assert.True(MathUtils.LiangBarskyClipToRect(0, 1, 0, 1, new Vector2(0.2f, 0.3f), new Vector2(0.6f, 0.9f), out var p0, out var p1));
		Assert.Equal((new Vector2(0.2f, 0.3f), new Vector2(0.6f, 0.9f)), (p0, p1));
	}

	[Fact]
	public void ClipCutsWhereTheSegmentEntersAndLeavesAndRejectsWhatLiesOutside()
	{
		// The segment from (-2, 1) to (2, 3) crosses x 0 halfway along, at y 2, so only the part
		// from there on is kept.
		Assert.True(MathUtils.LiangBarskyClipToRect(0, 4, 0, 4, new Vector2(-2, 1), new Vector2(2, 3), out var p0, out var p1));
		Assert.Equal((new Vector2(0, 2), new Vector2(2, 3)), (p0, p1));

		Assert.True(MathUtils.LiangBarskyClipToRect(0, 4, 0, 4, new Vector2(2, 2), new Vector2(2, 6), out p0, out p1));
		Assert.Equal((new Vector2(2, 2), new Vector2(2, 4)), (p0, p1));

		// This segment runs along y = x - 5, which is at most -1 for x 0..4, so it misses the
		// rect; the next segment lies wholly to its left.
		Assert.False(MathUtils.LiangBarskyClipToRect(0, 4, 0, 4, new Vector2(3, -2), new Vector2(6, 1), out _, out _));
		Assert.False(MathUtils.LiangBarskyClipToRect(0, 4, 0, 4, new Vector2(-1, 1), new Vector2(-1, 3), out _, out _));
	}
}
