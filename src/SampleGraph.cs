/*
 * Feeds a Plotter with samples of amplitude * sin(frequency * x) over xMin..xMax. Start registers
 * one descriptor and samples once. After that the curve is resampled either every frame from
 * Update or every updateDelay seconds from a coroutine, shifting x by the time since level load
 * when animate is set. Color and line width are copied into the descriptor every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace de.solbevan.ge.Plotter
{
	public class SampleGraph : MonoBehaviour
	{
		[Header("Function")]
		public float amplitude = 1;
		public float frequency = 1;

		[Header("Sampling")]
		public float sampleStep = 0.01f;
		public float xMin = -5f;
		public float xMax = 5f;
		public bool animate = true;
		public float updateDelay = 0.2f;

		[Header("Plot")]
		public Color color = Color.red;
		public float lineWidth = 3;

		[Header("Coroutine")] 
		public bool useCoroutineUpdate;
		
		[Header("Label")]
		public bool useCustomLabel;
		[Multiline(2)] public string customLabelFormat = "CustomLabel {0}/{1}";

		readonly Plotter.GraphDescriptor m_data = new Plotter.GraphDescriptor();
		public Plotter plotter;

		void Start()
		{
			m_data.color = color;
			m_data.lineWidth = lineWidth;
			
			if(useCustomLabel)
				m_data.labelFormatter = CustomLabelFormatter;

			plotter.AddGraph(m_data);
			RecalculatePoints();

			if(useCoroutineUpdate)
				StartCoroutine(RecalculateInCoroutine());
		}
		
		string CustomLabelFormatter(Vector2 dataPoint)
		{
			return string.Format(customLabelFormat, dataPoint.x, dataPoint.y);
		}

		void Update()
		{
			m_data.color = color;
			m_data.lineWidth = lineWidth;

			// While the coroutine path is active, Update only copies style, so the two paths never
			// both resample.
			if (!animate || useCoroutineUpdate) return;
			
			// you could call this code within coroutine if possible
			RecalculatePoints(); 
		}
		
		float f(float x)
		{
			return amplitude * Mathf.Sin(x * frequency);
		}

		void RecalculatePoints()
		{
			// Each resample rebuilds the grid from the current data range, with 12 vertical and 31
			// horizontal steps.
			plotter.ConfigureRegularGrid(12, 31, 0f, 0f);

			// Samples start at xMin and stay below xMax. Example: 0..1 with step 0.25 gives 4
			// points at 0, 0.25, 0.5 and 0.75.
			int pointCount = Mathf.CeilToInt((xMax - xMin) / sampleStep);
			// A new list replaces the old one instead of refilling it.
			m_data.points = new List<Vector2>(pointCount);

			for (int i = 0; i < pointCount; ++i)
			{
				float x = i * sampleStep + xMin;
				Vector2 point = new Vector2(x, f(x + (animate ? Time.timeSinceLevelLoad : 0)));
				m_data.points.Add(point);
			}

			plotter.SetPlotsDirty();
		}

		IEnumerator RecalculateInCoroutine()
		{
			while (true)
			{
				if(animate) 
					RecalculatePoints();

				// When animate is off, the loop keeps waiting but does not resample.
				yield return new WaitForSeconds(updateDelay);
			}
		}
	}
}
