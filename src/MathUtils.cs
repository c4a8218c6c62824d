/*
 * Float and vector helpers for the plotter: linear remapping between ranges, per-axis clamping,
 * bounds testing and rounding, plus Liang–Barsky clipping of a segment to an axis-aligned
 * rectangle. Each Vector2 helper treats x and y independently.
 */
using UnityEngine;

namespace de.solbevan.ge.Plotter
{
	public static class MathUtils
	{
		#region Clamping and Remapping
		public static float Remap(this float value, float oldMin, float oldMax, float newMin, float newMax)
		{
			// Maps value linearly so that oldMin lands on newMin and oldMax on newMax,
			// extrapolating outside the old range. Example: Remap(5, 0, 10, 100, 200) gives 0.5 *
			// 100 + 100 = 150. oldMin must differ from oldMax.
			return (value - oldMin) / (oldMax - oldMin) * (newMax - newMin) + newMin;
		}

		public static Vector2 Remap(this Vector2 value, Vector2 oldMin, Vector2 oldMax, Vector2 newMin, Vector2 newMax)
		{
			float x = value.x.Remap(oldMin.x, oldMax.x, newMin.x, newMax.x);
			float y = value.y.Remap(oldMin.y, oldMax.y, newMin.y, newMax.y);
			return new Vector2(x, y);
		}

		public static Vector2 Clamp(this Vector2 value, Vector2 min, Vector2 max)
		{
			float x = Mathf.Clamp(value.x, min.x, max.x);
			float y = Mathf.Clamp(value.y, min.y, max.y);
			return new Vector2(x, y);
		}

		public static bool OutOfBounds(this Vector2 value, Vector2 min, Vector2 max)
		{
			// Bounds are inclusive: a point exactly on min or max counts as inside.
			return value.x < min.x || value.x > max.x || value.y < min.y || value.y > max.y;
		}

		public static Vector2 RoundToInt(this Vector2 value)
		{
			float x = Mathf.RoundToInt(value.x);
			float y = Mathf.RoundToInt(value.y);
			return new Vector2(x, y);
		}
		#endregion

		/// <summary>
		/// Finds the part of the segment p0Src + t * delta, with t in [0, 1], that lies in the
		/// rectangle. Entering edges (p &lt; 0) raise t0, leaving edges (p &gt; 0) lower t1, and it
		/// returns false once the interval is empty. The inputs are copies, so a caller may pass
		/// the same variables as inputs and outputs. Example: rectangle 0..1 and (-1, 0.5) to (1,
		/// 0.5) give t0 = 0.5 and t1 = 1, so the result is (0, 0.5) to (1, 0.5).
		/// </summary>
		public static bool LiangBarskyClipToRect(float xMin, float xMax, float yMin, float yMax, Vector2 p0Src, Vector2 p1Src, out Vector2 p0Clipped, out Vector2 p1Clipped)
		{
			p0Clipped = new Vector2();
			p1Clipped = new Vector2();

			float t0 = 0f; // tE[0], tL[0]
			float t1 = 1f; // tE[1], tL[1]

			var delta = p1Src - p0Src; // dX, dY
			float p = 0f, q = 0f, r = 0f;

			for (int edge = 0; edge < 4; edge++)
			{
				if (edge == 0)
				{
					p = -delta.x;
					q = -(xMin - p0Src.x);
				}
				if (edge == 1)
				{
					p = delta.x;
					q = xMax - p0Src.x;
				}
				if (edge == 2)
				{
					p = -delta.y;
					q = -(yMin - p0Src.y);
				}
				if (edge == 3)
				{
					p = delta.y;
					q = yMax - p0Src.y;
				}
				// When p is zero this quotient is an infinity or NaN, which float division
				// produces without throwing. It is then unused, because every branch below tests p
				// first.
				r = q / p;

				// p == 0 means the segment runs parallel to this edge, and q < 0 means it lies
				// wholly outside it.
				if (p == 0f && q < 0f)
					return false;

				if (p < 0f)
				{
					if (r > t1)
						return false;

					if (r > t0)
						t0 = r;
				}
				else if (p > 0f)
				{
					if (r < t0)
						return false;

					if (r < t1)
						t1 = r;
				}
			}
			p0Clipped = new Vector2(p0Src.x + t0 * delta.x, p0Src.y + t0 * delta.y);
			p1Clipped = new Vector2(p0Src.x + t1 * delta.x, p0Src.y + t1 * delta.y);
			return true;
		}
	}
}
