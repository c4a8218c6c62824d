/*
 * Builds plots and checks what the Plotter puts into its mesh and grid lists. It also checks how
 * its conversions between data, canvas and screen space follow the data range and the rect, and
 * how the sample graphs fill it per frame or by coroutine.
 */
using System.Linq;
using de.solbevan.ge.Plotter;
using UnityEngine;
using Xunit;

public class PlotterTests
{
	[Fact]
	public void PlotterDrawsGridThenGraphsThenBorders()
	{
		var plotter = Scene.WithoutSamples().plotter;
		plotter.ConfigureRegularGrid(5f, 5f);
		var graph = Scene.Graph(new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 1));
		plotter.AddGraph(graph);
		plotter.AddGraph(graph);
		Host.RunFrame(0.1f);

		var quads = plotter.mesh.quads;
		// The mesh holds 4 grid quads, 2 segments for the three points (adding the same graph
		// twice leaves one copy) and 4 borders.
		Assert.Equal(4 + 2 + 4, quads.Count);
		Assert.All(quads.Take(4), quad => Assert.Equal(plotter.gridColor, quad[0].color));
		// data (1, 1) to (2, 1) is canvas (-160, -80) to (-120, -80), 4 wide
		Assert.Equal(new[] { new Vector3(-160, -78), new Vector3(-120, -78), new Vector3(-120, -82), new Vector3(-160, -82) },
			quads[4].Select(vertex => vertex.position));
		Assert.Equal(graph.color, quads[4][0].color);
		Assert.Equal(new Vector3(-200, 100.5f), quads[6][0].position);
		Assert.All(quads.Skip(6), quad => Assert.Equal(plotter.borderColor, quad[0].color));

		graph.points.Add(new Vector2(4, 1));
		plotter.SetPlotsDirty();
		Host.RunFrame(0.1f);
		// The fourth point adds a third segment.
		Assert.Equal(11, plotter.mesh.quads.Count);
	}

	[Fact]
	public void RegularGridRunsFromMinPlusOffsetUpToMax()
	{
		var plotter = Scene.WithoutSamples().plotter;
		plotter.SetDataRange(0, 10, 0, 4);
		plotter.ConfigureRegularGrid(5, 4, 1, 0);
		// The next lines, 10 in the second x set and 4 in this y set, would equal the maximum, so
		// the grid stops short of it.
		Assert.Equal(new[] { 1f, 3, 5, 7, 9 }, plotter.xLines);
		Assert.Equal(new[] { 0f, 1, 2, 3 }, plotter.yLines);

		plotter.ConfigureRegularGrid(2.5f, 2f, 0, 0.5f);
		Assert.Equal(new[] { 0f, 2.5f, 5, 7.5f }, plotter.xLines);
		Assert.Equal(new[] { 0.5f, 2.5f }, plotter.yLines);
	}

	[Fact]
	public void DataRangeIsStoredAnnouncedAndShownInTheAxisLabels()
	{
		var scene = ExampleScene.Load();
		Host.RunFrame(0.1f);
		// Before any change, the labels show the default range 0..1 with four decimals.
		Assert.Equal(new[] { "0.0000", "1.0000", "0.0000", "1.0000" }, scene.axisLabelTexts.Select(text => text.text));

		int fired = 0;
		scene.plotter.onDataBoundsChanged.AddListener(() => fired++);
		scene.axisLabels.xValueFormat = "F1";
		scene.plotter.SetDataRange(-2, 3, -1, 4);
		Assert.Equal(1, fired);
		Assert.Equal((new Vector2(-2, -1), new Vector2(3, 4)), (scene.plotter.dataMin, scene.plotter.dataMax));
		// F1 applies only to the x labels; the y labels keep four decimals.
		Assert.Equal(new[] { "-2.0", "3.0", "-1.0000", "4.0000" }, scene.axisLabelTexts.Select(text => text.text));
	}

	[Fact]
	public void ConversionsFollowTheDataRangeAndTheRect()
	{
		var plotter = Scene.WithoutSamples().plotter;
		Assert.Equal(new Vector2(-200, -100), plotter.DataSpaceToCanvasSpace(new Vector2(0, 0)));
		Assert.Equal(new Vector2(5, 5), plotter.CanvasSpaceToDataSpace(new Vector2(0, 0)));
		// The Plot's centre is screen (400, 300), so canvas (10, -10) is screen (410, 290).
		Assert.Equal(new Vector2(410, 290), plotter.CanvasSpaceToScreenSpace(new Vector2(10, -10)));
		Assert.Equal(new Vector2(600, 400), plotter.DataSpaceToScreenSpace(new Vector2(10, 10)));

		((RectTransform)plotter.transform).sizeDelta = new Vector2(200, 100);
		Host.RunFrame(0.1f);
		// With the rect halved to 200 x 100, data (10, 10) maps to its new corner (100, 50).
		Assert.Equal(new Vector2(100, 50), plotter.DataSpaceToCanvasSpace(new Vector2(10, 10)));
	}

	[Fact]
	public void SampleGraphPlotsAShiftingSineAndSetsTheGrid()
	{
		var scene = ExampleScene.Load();
		scene.plotter.SetDataRange(-6, 6, -15.5f, 15.5f);
		Host.RunFrame(0.1f);
		var sine = scene.plotter.DataSets.Single(graph => graph.color.Equals(Color.red));
		Assert.Equal(3f, sine.lineWidth);
		Assert.Equal(1000, sine.points.Count);
		Assert.Equal(-5f, sine.points[0].x);
		// After one 0.1 s frame, the sine at x -5 is sin(-5 + 0.1); after the next frame it is
		// shifted by 0.2.
		Assert.Equal(Mathf.Sin(-5 + 0.1f), sine.points[0].y, 5);
		// 12 x lines and 31 y lines match the 12 and 31 unit widths of the range.
		Assert.Equal((12, 31), (scene.plotter.xLines.Count, scene.plotter.yLines.Count));
		Assert.Null(sine.labelFormatter);
		var custom = scene.plotter.DataSets.Single(graph => graph != sine);
		Assert.Equal("CustomLabel 1/2", custom.labelFormatter(new Vector2(1, 2)));

		Host.RunFrame(0.1f);
		Assert.Equal(Mathf.Sin(-5 + 0.2f), sine.points[0].y, 5);
	}

	[Fact]
	public void CoroutineModeRecalculatesOnlyOnceUpdateDelayHasPassed()
	{
		var scene = ExampleScene.Load();
		// Deactivating the per-frame graph before the first frame leaves only the coroutine graph
		// to add a data set.
		scene.perFrameGraph.gameObject.SetActive(false);
		Host.RunFrame(0.15f);
		var graph = Assert.Single(scene.plotter.DataSets);
		var points = graph.points;
		Host.RunFrame(0.15f);
		Assert.Same(points, graph.points);
		Host.RunFrame(0.15f);
		// The list is the same object at 0.30 s and a new one at 0.45 s, so a recalculation
		// replaces the list rather than refilling it.
		Assert.NotSame(points, graph.points);
	}

	[Fact]
	public void MeshKeepsToTheDataRange()
	{
		var plotter = Scene.WithoutSamples().plotter;
		plotter.showBorders = false;
		plotter.xLines.AddRange(new[] { -1f, 5, 11 });
		plotter.AddGraph(Scene.Graph(new Vector2(-5, 5), new Vector2(-1, 5), new Vector2(5, 5)));
		plotter.AddGraph(Scene.Graph(new Vector2(-1, 8), new Vector2(11, 8)));
		Host.RunFrame(0.1f);

		// only the grid line at x 5, the newer segment from x -1 to 11 clipped at both ends to
		// x 0..10, and the segment from x -1 to 5 clipped where it enters at x 0
		var quads = plotter.mesh.quads;
		Assert.Equal(3, quads.Count);
		Assert.Equal(new Vector3(-0.25f, -100), quads[0][0].position);
		// Data y 8 is canvas 60, so the clipped segment's top edge lies half its width of 2 above,
		// at 62.
		Assert.Equal(new[] { new Vector3(-200, 62), new Vector3(200, 62) }, quads[1].Take(2).Select(vertex => vertex.position));
		Assert.Equal(new Vector3(-200, 2), quads[2][0].position);
	}

	[Fact]
	public void RemoveGraphTakesItsQuadsAway()
	{
		var plotter = Scene.WithoutSamples().plotter;
		var graph = Scene.Graph(new Vector2(1, 1), new Vector2(2, 2));
		plotter.AddGraph(graph);
		Host.RunFrame(0.1f);
		Assert.Equal(5, plotter.mesh.quads.Count);

		plotter.RemoveGraph(graph);
		Host.RunFrame(0.1f);
		// One segment for the two points plus 4 borders makes 5 quads; removing the graph leaves
		// only the borders.
		Assert.Equal(4, plotter.mesh.quads.Count);
	}

	[Fact]
	public void PixelPerfectCanvasSnapsGridAndBordersButNotGraphs()
	{
		var plotter = Scene.WithoutSamples().plotter;
		plotter.canvas.pixelPerfect = true;
		plotter.transform.localPosition = new Vector3(0.3f, 0.3f);
		plotter.transform.localScale = new Vector3(2, 2, 1);
		plotter.xLines.Add(5);
		plotter.AddGraph(Scene.Graph(new Vector2(5, 0), new Vector2(5, 10)));
		Host.RunFrame(0.1f);

		// canvas (0, -100) is screen (400.3, 100.3), snapped to (400, 100); half a pixel is 0.25 canvas units
		var quads = plotter.mesh.quads;
		Assert.Equal(-0.275f, quads[0][0].position.x, 4);
		Assert.Equal(-100.15f, quads[0][0].position.y, 4);
		// The graph's quad keeps the unsnapped canvas x 0, offset by half its width of 2.
		Assert.Equal(new Vector3(-2, -100), quads[1][0].position);
		Assert.Equal(-200.15f, quads[2][0].position.x, 4);
		Assert.Equal(100.1f, quads[2][0].position.y, 4);
	}
}
