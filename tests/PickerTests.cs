/*
 * Drives the pickers on a plot without sample graphs. PerformPick returns the nearest visible
 * point across all graphs by the chosen search mode and fires plotPicked with the result, while
 * the pointer picker and the data point label react to pointer events and mouse frames.
 */
using System.Collections.Generic;
using de.solbevan.ge.Plotter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene.WithoutSamples: data (x, y) is canvas (-200 + 40x, -100 + 20y) and screen (200 + 40x, 200 + 20y).
public class PickerTests
{
	[Fact]
	public void PerformPickFindsTheNearestVisiblePointAcrossGraphs()
	{
		var scene = Scene.WithoutSamples();
		var picker = scene.picker;
		picker.searchMode = PlotPicker.SearchMode.EuclideanDistance;
		var near = Scene.Graph(new Vector2(2, 2), new Vector2(2.5f, 7.5f));
		scene.plotter.AddGraph(Scene.Graph(new Vector2(4, 4)));
		scene.plotter.AddGraph(near);
		var picks = new List<PlotPicker.PickResult>();
		picker.plotPicked.AddListener(picks.Add);

		// Pointer (303, 354) is 5 px from (2.5, 7.5) at screen (300, 350), whose canvas position
		// is (-100, 50); the other points lie farther away.
		Assert.True(picker.PerformPick(Scene.Pointer(303, 354), out var result));
		Assert.Equal((near, 1, new Vector2(2.5f, 7.5f), new Vector2(-100, 50), 5f),
			(result.dataset, result.index, result.dataPoint, result.dataPointCanvasPosition, result.screenDistance));
		Assert.Equal(result, Assert.Single(picks));

		// The nearest point, (4, 4) at screen (360, 280), is about 253 px away, too far to pick,
		// yet an invalid result is still fired.
		Assert.False(picker.PerformPick(Scene.Pointer(600, 200), out result));
		Assert.False(picks[1].isValid);
	}

	[Fact]
	public void EachSearchModePicksByItsOwnDistance()
	{
		var scene = Scene.WithoutSamples();
		scene.plotter.AddGraph(Scene.Graph(new Vector2(5, 1), new Vector2(1, 5), new Vector2(5.6f, 4.4f)));
		// the pointer is nearest the first point in x, the second in y, the third overall
		var modes = new[] { PlotPicker.SearchMode.XDistance, PlotPicker.SearchMode.YDistance, PlotPicker.SearchMode.EuclideanDistance };
		for (int index = 0; index < 3; index++)
		{
			scene.picker.searchMode = modes[index];
			// The points sit at screen (400, 220), (240, 300) and (424, 288): x distances are 4,
			// 164 and 20, y distances 78, 2 and 10, and straight-line distances about 78, 164 and
			// 22.
			Assert.True(scene.picker.PerformPick(Scene.Pointer(404, 298), out var result));
			Assert.Equal(index, result.index);
		}
	}

	[Fact]
	public void FarOrHiddenPointsAreNeverPickedAndFireEventFalseStaysSilent()
	{
		var scene = Scene.WithoutSamples();
		var picker = scene.picker;
		picker.searchMode = PlotPicker.SearchMode.EuclideanDistance;
		scene.plotter.AddGraph(Scene.Graph(new Vector2(5, 5), new Vector2(11, 5)));
		int fired = 0;
		picker.plotPicked.AddListener(_ => fired++);

		// (5, 5) sits at screen (400, 300), so 26 px is too far and 24 px is near enough. (11, 5)
		// at (640, 300) lies outside the x range 0..10 and is not picked even when hit exactly.
		Assert.False(picker.PerformPick(Scene.Pointer(400, 326), out _, false));
		Assert.False(picker.PerformPick(Scene.Pointer(640, 300), out _, false));
		Assert.True(picker.PerformPick(Scene.Pointer(400, 324), out _, false));
		Assert.Equal(0, fired);
	}

	[Fact]
	public void PointerPickerPicksOnDownAndFollowsTheMouseWhileOver()
	{
		var scene = Scene.WithoutSamples();
		var picker = scene.picker;
		scene.plotter.AddGraph(Scene.Graph(new Vector2(2, 5), new Vector2(6, 5)));
		var picks = new List<PlotPicker.PickResult>();
		picker.plotPicked.AddListener(picks.Add);

		picker.OnPointerDown(Scene.Pointer(282, 300));
		Assert.Equal(new Vector2(2, 5), picks[0].dataPoint);

		Input.mousePosition = new Vector3(438, 300);
		// Before OnPointerEnter the frame picks nothing; after it, the frame picks at the mouse,
		// finding (6, 5) at (440, 300).
		Host.RunFrame(0.1f);
		Assert.Single(picks);
		picker.OnPointerEnter(Scene.Pointer(438, 300));
		Host.RunFrame(0.1f);
		Assert.Equal(new Vector2(6, 5), picks[1].dataPoint);

		picker.OnPointerExit(Scene.Pointer(0, 0));
		Assert.False(picks[2].isValid);
		Host.RunFrame(0.1f);
		picker.followMouse = false;
		picker.OnPointerEnter(Scene.Pointer(438, 300));
		// With followMouse off, entering and running a frame add no pick.
		Host.RunFrame(0.1f);
		Assert.Equal(3, picks.Count);
	}

	[Fact]
	public void LabelShowsThePickedPointInDefaultFormat()
	{
		var scene = Scene.WithoutSamples();
		var graph = Scene.Graph(new Vector2(2.5f, 5));
		scene.plotter.AddGraph(graph);
		Assert.False(scene.label.activeSelf);

		scene.picker.OnPointerDown(Scene.Pointer(300, 300));
		Assert.True(scene.label.activeSelf);
		// The picked (2.5, 5) is at canvas (-100, 0), where the label is placed and tinted with
		// the graph's colour.
		Assert.Equal(new Vector3(-100, 0), scene.label.transform.localPosition);
		Assert.Equal("X: 2.5 s\nY: 5", scene.label.GetComponentInChildren<TMP_Text>().text);
		Assert.Equal(graph.color, scene.label.GetComponent<Image>().color);
	}

	[Fact]
	public void LabelUsesTheGraphsOwnFormatterAndHidesOnPointerExit()
	{
		var scene = Scene.WithoutSamples();
		var graph = Scene.Graph(new Vector2(2.5f, 5));
		graph.labelFormatter = point => $"at {point.x}";
		scene.plotter.AddGraph(graph);

		scene.picker.OnPointerDown(Scene.Pointer(300, 300));
		Assert.Equal("at 2.5", scene.label.GetComponentInChildren<TMP_Text>().text);
		scene.picker.OnPointerExit(Scene.Pointer(0, 0));
		Assert.False(scene.label.activeSelf);
	}
}
