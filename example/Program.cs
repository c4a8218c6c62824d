// The start: does the host's part for the plotting scripts. It builds a scene as Unity would hold
// it, runs its frames, moves the mouse, delivers pointer events and prints what the scripts produced.
using System;
using de.solbevan.ge.Plotter;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds references to the parts of the example scene so that Program and the tests can drive them
/// and read their results. Load builds a fresh scene on each call.
/// </summary>
public class ExampleScene
{
	public Plotter plotter;
	public PlotAxisLabels axisLabels;
	public TMP_Text[] axisLabelTexts;
	public SampleGraph perFrameGraph, coroutineGraph;
	public PointerPlotPicker picker;
	public DataPointLabel dataPointLabel;
	public GameObject label;

	/// <summary>
	/// Canvas (800 x 600, centred on the screen) > Plot (400 x 200: Plotter, PlotAxisLabels,
	/// PointerPlotPicker, DataPointLabel) > four axis label texts and two SampleGraphs.
	/// Built inactive, serialized fields set as scene loading sets them, then activated.
	/// </summary>
	public static ExampleScene Load()
	{
		// Clears the behaviours, coroutines, dirty graphics, time and mouse position left by an
		// earlier load, so later frames see only this scene.
		Host.NewScene();
		var scene = new ExampleScene();
		var root = new GameObject("Canvas");
		// While the root is inactive, AddComponent does not wake new behaviours, so the fields set
		// below are in place before any Awake or OnEnable runs.
		root.SetActive(false);
		root.AddComponent<Canvas>();
		((RectTransform)root.transform).sizeDelta = new Vector2(800, 600);
		// The 800 x 600 canvas is centred at (400, 300), so a canvas point plus (400, 300) gives
		// screen pixels, and the 400 x 200 Plot covers screen x 200..600 and y 200..400.
		root.transform.localPosition = new Vector3(400, 300);

		var plot = Child("Plot", root.transform, new Vector2(400, 200));
		scene.plotter = plot.AddComponent<Plotter>();
		scene.axisLabels = plot.AddComponent<PlotAxisLabels>();
		scene.picker = plot.AddComponent<PointerPlotPicker>();
		scene.picker.followMouse = true;
		scene.dataPointLabel = plot.AddComponent<DataPointLabel>();

		scene.axisLabelTexts = new TMP_Text[4];
		// These names must match fields of PlotAxisLabels, because SetSerializedField finds them
		// by reflection; for a name with no field, GetField returns null and the SetValue call
		// throws.
		string[] labelFields = { "xMinLabel", "xMaxLabel", "yMinLabel", "yMaxLabel" };
		for (int i = 0; i < 4; i++)
		{
			scene.axisLabelTexts[i] = Child(labelFields[i], plot.transform, new Vector2(60, 20)).AddComponent<TMP_Text>();
			Host.SetSerializedField(scene.axisLabels, labelFields[i], scene.axisLabelTexts[i]);
		}

		// Stands for the label prefab: an Image with a TMP_Text child.
		var template = new GameObject("DataPointLabel");
		template.AddComponent<Image>();
		Child("Text", template.transform, new Vector2(80, 40)).AddComponent<TMP_Text>();
		Host.SetSerializedField(scene.dataPointLabel, "labelTemplate", template);

		scene.perFrameGraph = Child("SampleGraph", plot.transform, new Vector2()).AddComponent<SampleGraph>();
		scene.perFrameGraph.plotter = scene.plotter;
		scene.coroutineGraph = Child("CoroutineGraph", plot.transform, new Vector2()).AddComponent<SampleGraph>();
		scene.coroutineGraph.plotter = scene.plotter;
		scene.coroutineGraph.useCoroutineUpdate = scene.coroutineGraph.useCustomLabel = true;
		scene.coroutineGraph.amplitude = 0.5f;
		scene.coroutineGraph.xMin = -3.995f;
		scene.coroutineGraph.xMax = 4;
		scene.coroutineGraph.sampleStep = 0.25f;
		scene.coroutineGraph.color = new Color(0, 0, 1);

		// Activation wakes the tree from the top down: each behaviour gets Awake once and then
		// OnEnable.
		root.SetActive(true);
		// The label instance is taken as Plot's last child, which relies on it being appended
		// under Plot during activation, after the two graph objects.
		scene.label = plot.transform.GetChild(plot.transform.childCount - 1).gameObject;
		return scene;
	}

	static GameObject Child(string name, Transform parent, Vector2 size)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent);
		((RectTransform)child.transform).sizeDelta = size;
		return child;
	}
}

public static class Program
{
	static ExampleScene scene;
	static PlotPicker.PickResult lastPick;

	public static void Main()
	{
		scene = ExampleScene.Load();
		// Each pick event overwrites lastPick, so PrintPick shows the latest event, which may come
		// from an earlier step if the last action fired none.
		scene.picker.plotPicked.AddListener(result => lastPick = result);

		RunFrames(5);
		PrintPlot("After 5 frames, data range (0, 0)..(1, 1)");
		scene.plotter.SetDataRange(-5, 5, -1.5f, 1.5f);
		RunFrames(5);
		PrintPlot("After SetDataRange(-5, 5, -1.5, 1.5) and 5 frames");

		// The picker follows the mouse only while the pointer is over it, so entering comes before
		// the mouse moves.
		scene.picker.OnPointerEnter(new PointerEventData(EventSystem.current));
		foreach (var x in new[] { 3f, 1.005f })
		{
			// With the data range -5..5 by -1.5..1.5 over the Plot's screen rect, data x 3 at y 0
			// lands at screen (520, 300).
			Input.mousePosition = scene.plotter.DataSpaceToScreenSpace(new Vector2(x, 0));
			RunFrames(1);
			PrintPick($"Pointer over the graph, mouse at {Input.mousePosition}, one frame");
		}
		var press = new PointerEventData(EventSystem.current) { position = scene.plotter.DataSpaceToScreenSpace(new Vector2(-2.1f, 0)) };
		// The pick happens inside the pointer-down call itself, with no frame run.
		scene.picker.OnPointerDown(press);
		PrintPick($"Pointer down at {press.position}");
		scene.picker.OnPointerExit(new PointerEventData(EventSystem.current));
		PrintPick("Pointer exit");
	}

	static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.RunFrame(0.1f);
	}

	static void PrintPlot(string title)
	{
		var plotter = scene.plotter;
		var texts = scene.axisLabelTexts;
		var data = new Vector2(0.5f, 0.25f);
		var canvas = plotter.DataSpaceToCanvasSpace(data);
		Console.WriteLine(title);
		// mesh is set only by a rebuild during a frame, so at least one frame must have run before
		// this.
		Console.WriteLine($"  quads in the Plotter's mesh: {plotter.mesh.quads.Count}");
		Console.WriteLine($"  grid lines: x {plotter.xLines.Count}, y {plotter.yLines.Count}");
		Console.WriteLine($"  axis labels: x {texts[0].text} .. {texts[1].text}, y {texts[2].text} .. {texts[3].text}");
		Console.WriteLine($"  data {data} -> canvas {canvas} -> data {plotter.CanvasSpaceToDataSpace(canvas)}; data -> screen {plotter.DataSpaceToScreenSpace(data)}");
	}

	static void PrintPick(string title)
	{
		Console.WriteLine(title);
		Console.WriteLine(lastPick.isValid
			? $"  pick: valid, data point {lastPick.dataPoint}, distance {lastPick.screenDistance:F2}"
			: "  pick: invalid");
		// The null-conditional covers a label whose text was never set, and newlines are escaped
		// so each report stays on one line.
		var text = scene.label.GetComponentInChildren<TMP_Text>().text?.Replace("\n", "\\n");
		Console.WriteLine(scene.label.activeSelf
			? $"  label: shown, text \"{text}\", at {scene.label.transform.localPosition}, colour {scene.label.GetComponent<Image>().color}"
			: "  label: hidden");
	}
}
