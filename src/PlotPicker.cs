/*
 * Finds the plotted data point nearest a pointer position and reports it through plotPicked.
 * PerformPick converts the pointer into the Plotter's local rect space. It then scans every point
 * of each data set inside the current data range and keeps the closest one within
 * minScreenDistance under the chosen SearchMode. The result struct carries the data set, index and
 * both positions. Subclasses call PerformPick from input events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace de.solbevan.ge.Plotter
{
	[RequireComponent(typeof(Plotter))]
	public class PlotPicker : MonoBehaviour
	{
		public enum SearchMode
		{
			EuclideanDistance	= 0,
			XDistance			= 1,
			YDistance			= 2,
		}

		public SearchMode searchMode = SearchMode.XDistance;
		public float minScreenDistance = 25;
		public PlotPickEvent plotPicked = new PlotPickEvent();

		protected Plotter plotter;

		void Awake()
		{
			plotter = GetComponent<Plotter>();
		}

		public bool PerformPick(PointerEventData eventData, out PickResult result, bool fireEvent = true)
		{
			result = PickResult.invalidResult;
			// Seeding the best distance with the squared threshold makes it both the cut-off and
			// the running minimum. With 25 units, only points within 625 squared units are
			// accepted, and each accepted point lowers the bar.
			result.screenDistanceSquared = Mathf.Pow(minScreenDistance, 2);
			result.pointerCanvasPosition = eventData.position;
			TransformPointer(eventData, out result.pointerCanvasPosition);

			foreach (var dataSet in plotter.DataSets)
				GetClosestPoint(dataSet, ref result);

			// The square root is taken once at the end, since every comparison uses squared
			// values.
			if (result.isValid)
				result.screenDistance = Mathf.Sqrt(result.screenDistanceSquared);

			if (fireEvent)
				plotPicked.Invoke(result);

			return result.isValid;
		}

		void GetClosestPoint(Plotter.GraphDescriptor dataSet, ref PickResult result)
		{
			if (dataSet.points == null) return;

			for (int i = 0; i < dataSet.points.Count; i++)
			{
				var point = dataSet.points[i];

				// Points outside the visible data range are skipped, so hidden samples cannot be
				// picked.
				if (MathUtils.OutOfBounds(point, plotter.dataMin, plotter.dataMax))
					continue;
					
				var pointOnCanvas = plotter.DataSpaceToCanvasSpace(point);
				float distanceMeasure = float.PositiveInfinity;

				switch (searchMode)
				{
					case SearchMode.EuclideanDistance:
						distanceMeasure = Vector2.SqrMagnitude(result.pointerCanvasPosition - pointOnCanvas);
						break;
					case SearchMode.XDistance:
						// XDistance ignores height: the point whose canvas x is nearest the
						// pointer wins wherever it sits vertically.
						distanceMeasure = Mathf.Pow(result.pointerCanvasPosition.x - pointOnCanvas.x, 2);
						break;
					case SearchMode.YDistance:
						distanceMeasure = Mathf.Pow(result.pointerCanvasPosition.y - pointOnCanvas.y, 2);
						break;
				}

				// Because of <=, a tie goes to the later point, or to the later data set in
				// Plotter.DataSets order.
				if (distanceMeasure <= result.screenDistanceSquared)
				{
					result.dataset = dataSet;
					result.index = i;
					result.screenDistanceSquared = distanceMeasure;
					result.isValid = true;
					result.dataPointCanvasPosition = pointOnCanvas;
					result.dataPoint = result.dataset.points[result.index];
				}
			}
		}

		void TransformPointer(PointerEventData eventData, out Vector2 canvasPointer)
		{
			// Positions are local to the Plotter's RectTransform, the same space
			// DataSpaceToCanvasSpace produces, so distances are in canvas units rather than screen
			// pixels.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(plotter.rectTransform, eventData.position, plotter.canvas.worldCamera, out canvasPointer);
		}

		/// <summary>
		/// Represents the result of a perform pick action.
		/// Holds a reference to the picked data set, the picked point's index and the distance
		/// in canvas space.
		/// </summary>
		public struct PickResult
		{
			public static PickResult invalidResult = new PickResult { isValid = false };

			public bool isValid;
			public Plotter.GraphDescriptor dataset;
			public int index;
			public Vector2 dataPoint;
			public Vector2 dataPointCanvasPosition;
			public Vector2 pointerCanvasPosition;
			public float screenDistance;
			public float screenDistanceSquared;
		}
	}

	[System.Serializable]
	public class PlotPickEvent : UnityEvent<PlotPicker.PickResult>
	{
	}
	
}
