using System.Collections.Generic;
using de.solbevan.ge.Plotter;
using UnityEngine;
using UnityEngine.EventSystems;

// The host's scene and frames are static, as in Unity: tests that use them run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
	/// <summary>
	/// The example's scene with its sample graphs switched off, data range 0..10 on both axes,
	/// after one frame: one data unit is 40 px across and 20 px up; data (0, 0) is screen (200, 200).
	/// </summary>
	public static ExampleScene WithoutSamples()
	{
		var scene = ExampleScene.Load();
		scene.perFrameGraph.gameObject.SetActive(false);
		scene.coroutineGraph.gameObject.SetActive(false);
		scene.plotter.SetDataRange(0, 10, 0, 10);
		Host.RunFrame(0.1f);
		return scene;
	}

	public static Plotter.GraphDescriptor Graph(params Vector2[] points)
	{
		var graph = Plotter.GraphDescriptor.WithStyle(new Color(0, 1, 0), 4);
		graph.points = new List<Vector2>(points);
		return graph;
	}

	public static PointerEventData Pointer(float x, float y) => new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
}
