/*
 * Draws line graphs as a UI Graphic. Registered GraphDescriptors hold colors, widths and point
 * lists, and each mesh rebuild emits the grid, then each data set's segments, then the border,
 * with every line as a quad. Points are mapped from dataMin..dataMax onto the rect's bounds, which
 * Update caches every frame together with a pixel scale used for pixel-perfect lines. Callers
 * change data or style and then call SetPlotsDirty or SetDataRange to request a rebuild.
 * SetDataRange also raises onDataBoundsChanged for listeners such as axis labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace de.solbevan.ge.Plotter
{
	/// <summary>
	/// Plotter is a Graphic script that plots one or more graphs defined as a list of data points.
	/// Features lines and/or dots, axis and respective labels, grid lines.
	/// Supports PlotPicker as a means to examine plotted points.
	/// 
	/// Usage:
	/// Configure and add SampleGraphs as parent object(s) of the Plotter:
	///			SampleGraph - Plotter - Canvas
	/// </summary>
	public class Plotter : Graphic
	{
		#region member variables
		/// <summary>
		/// GraphDescriptor holds "line description"-relevant constants like color and linewidth.
		/// Optionally holds a collection of related datapoints 
		/// </summary>
		public class GraphDescriptor
		{
			public delegate string DataLabelFormatter(Vector2 dataPoint);

			public Color color;
			public float lineWidth;
			public List<Vector2> points;
			/// <summary>
			/// Optional; when it is null, DataPointLabel uses its own default format.
			/// </summary>
			public DataLabelFormatter labelFormatter;

			/// <summary>
			/// The descriptor has no points until the caller assigns a list, and nothing is drawn
			/// or picked for it before then.
			/// </summary>
			public static GraphDescriptor WithStyle(Color color, float lineWidth = 2)
			{
				return new GraphDescriptor
				{
					color = color,
					lineWidth = lineWidth
				};
			}
		}
		[Header("Borders")]
		public bool showBorders = true;
		public Color borderColor = Color.gray;
		public float borderThickness = 1;

		[Header("Grid")]
		public bool showGrid = true;
		public Color gridColor = Color.gray;
		public float gridThickness = 0.5f;
		public List<float> xLines;
		public List<float> yLines;

		[Header("Size")]
		public Vector2 dataMin = new Vector2(0f, 0f);
		public Vector2 dataMax = new Vector2(1f, 1f);
		/// <summary>
		/// Canvas bounds are copies of the rect that Update refreshes. Conversions made before the
		/// first Update use these unit defaults.
		/// </summary>
		Vector2 m_canvasMax = new Vector2(1f, 1f);
		Vector2 m_canvasMin = new Vector2(0f, 0f);

		[Header("Events")]
		public DataBoundsChangedEvent onDataBoundsChanged = new DataBoundsChangedEvent(); 

		/// <summary>
		/// AddFirst puts the most recently added graph first in both drawing and picking order.
		/// </summary>
		readonly LinkedList<GraphDescriptor> m_dataSets = new LinkedList<GraphDescriptor>();
		Vector2 m_pixelScale = new Vector2(1.0f, 1.0f);

		[Serializable]
		public class DataBoundsChangedEvent : UnityEvent {}
		#endregion

		public IEnumerable<GraphDescriptor> DataSets
		{
			get { return m_dataSets; }
		}

		/// <summary>
		/// This refreshes the cached bounds and pixel scale without dirtying the mesh, so a resized
		/// rect uses the new bounds only at the next rebuild.
		/// </summary>
		public void Update()
		{
			UpdateCanvasAndScreenSize();
			UpdatePixelScaleFactor();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		public void AddGraph(GraphDescriptor graphDescriptor)
		{
			// Contains keeps each descriptor registered once; adding it again only requests a
			// redraw.
			if(!m_dataSets.Contains(graphDescriptor))
				m_dataSets.AddFirst(graphDescriptor);

			SetPlotsDirty();
		}

		public void RemoveGraph(GraphDescriptor graphDescriptor)
		{
			if(m_dataSets.Contains(graphDescriptor))
				m_dataSets.Remove(graphDescriptor);

			SetPlotsDirty();
		}

		public void ConfigureRegularGrid(int xSteps, int ySteps, float xOffset = 0, float yOffset = 0)
		{
			// Example: range 0..1 with 4 steps gives a step width of 0.25.
			float xStepWidth = (dataMax.x - dataMin.x) / xSteps;
			float yStepWidth = (dataMax.y - dataMin.y) / ySteps;

			ConfigureRegularGrid(xStepWidth, yStepWidth, xOffset, yOffset);
		}

		public void ConfigureRegularGrid(float xStepWidth, float yStepWidth, float xOffset = 0, float yOffset = 0)
		{
			xLines.Clear();
			yLines.Clear();

			xLines.Capacity = (int)((dataMax.x - dataMin.x) / (xStepWidth)) + 4; // approx
			yLines.Capacity = (int)((dataMax.y - dataMin.y) / (yStepWidth)) + 4; // approx

			// Lines start at dataMin plus the offset and stop before dataMax, so 0..1 with width
			// 0.25 gives 0, 0.25, 0.5 and 0.75. The width must be positive for the loops to end,
			// and xLines and yLines must already exist.
			for (float x = dataMin.x + xOffset; x < dataMax.x; x += xStepWidth)
				xLines.Add(x);

			for (float y = dataMin.y + yOffset; y < dataMax.y; y += yStepWidth)
				yLines.Add(y);
		}

		public void SetPlotsDirty()
		{
			SetVerticesDirty();
		}

		public void SetDataRange(float xMin, float xMax, float yMin, float yMax)
		{
			// The range is stored without checks. Min above max flips the axis, and equal values
			// make the conversions divide by zero.
			dataMin.x = xMin;
			dataMax.x = xMax;
			dataMin.y = yMin;
			dataMax.y = yMax;

			SetPlotsDirty();
			onDataBoundsChanged.Invoke();
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			GenerateGrid(vh);
			foreach (var dataSet in m_dataSets)
				Plot(vh, dataSet);
			GenerateBorders(vh);
		}

		void Plot(VertexHelper vh, GraphDescriptor graphDescriptor)
		{
			if(graphDescriptor.points == null) return;

			// Starting at 1 pairs each point with its predecessor, so fewer than two points draw
			// nothing.
			for (int i = 1; i < graphDescriptor.points.Count; i++)
			{
				var p0Src = graphDescriptor.points[i-1];
				var p1Src = graphDescriptor.points[i];

				// Segments are tested per endpoint; a segment with an end outside is clipped, and
				// dropped whole only when it misses the range.
				bool p0OutOfBounds = p0Src.OutOfBounds(dataMin, dataMax);
				bool p1OutOfBounds = p1Src.OutOfBounds(dataMin, dataMax);

				// clip line segment to match data min/max bounds and avoid expensive full-plot redraw on panning/zooming
				if((p0OutOfBounds || p1OutOfBounds) && !MathUtils.LiangBarskyClipToRect(dataMin.x, dataMax.x, dataMin.y, dataMax.y, p0Src, p1Src, out p0Src, out p1Src))
					continue;

				// from data space to canvas space
				var p0 = DataSpaceToCanvasSpace(p0Src);
				var p1 = DataSpaceToCanvasSpace(p1Src);

				AddLine(vh, p0, p1, graphDescriptor.lineWidth, graphDescriptor.color);
			}
		}
			
		void GenerateBorders(VertexHelper vh)
		{
			if(!showBorders) return;

			// The corners run clockwise from top-left, so the four lines close the rectangle.
			Vector2[] positions =
			{
				new Vector2(m_canvasMin.x, m_canvasMax.y),
				new Vector2(m_canvasMax.x, m_canvasMax.y),
				new Vector2(m_canvasMax.x, m_canvasMin.y),
				new Vector2(m_canvasMin.x, m_canvasMin.y),
			};

			AddLine(vh, positions[0], positions[1], borderThickness, borderColor, canvas.pixelPerfect);
			AddLine(vh, positions[1], positions[2], borderThickness, borderColor, canvas.pixelPerfect);
			AddLine(vh, positions[2], positions[3], borderThickness, borderColor, canvas.pixelPerfect);
			AddLine(vh, positions[3], positions[0], borderThickness, borderColor, canvas.pixelPerfect);
		}

		void GenerateGrid(VertexHelper vh)
		{
			if(!showGrid) return;

			foreach (var xLine in xLines)
			{
				// Grid lines outside the current range are skipped. The inclusive test keeps a
				// line that sits exactly on a bound.
				if (dataMax.x >= xLine && dataMin.x <= xLine)
					AddLine(vh, DataSpaceToCanvasSpace(new Vector2(xLine, dataMin.y)),
						DataSpaceToCanvasSpace(new Vector2(xLine, dataMax.y)),
						gridThickness, gridColor, canvas.pixelPerfect);
			}

			foreach (var yLine in yLines)
			{
				if (dataMax.y >= yLine && dataMin.y <= yLine)
					AddLine(vh, DataSpaceToCanvasSpace(new Vector2(dataMin.x, yLine)),
						DataSpaceToCanvasSpace(new Vector2(dataMax.x, yLine)),
						gridThickness, gridColor, canvas.pixelPerfect);
			}
		}

		void AddLine(VertexHelper vh, Vector2 start, Vector2 end, float thickness, Color color, bool pixelPerfect = false)
		{
			// Thickness is multiplied by the x ratio of local to world size from
			// UpdatePixelScaleFactor; the y ratio is not used.
			if (pixelPerfect)
				thickness *= m_pixelScale.x;

			// u is the segment direction turned by 90 degrees, and v is u normalized and scaled to
			// half the thickness, so the quad extends equally on both sides. Example: (0,0) to
			// (10,0) with thickness 2 gives u = (0,10), v = (0,1) and corners (0,1), (10,1),
			// (10,-1), (0,-1). A zero-length segment normalizes to zero and yields a flat quad.
			var u = new Vector2(start.y - end.y, end.x - start.x);
			var v = u.normalized * thickness / 2f;

			if (pixelPerfect)
			{
				// Snapping happens after v is computed, so only the end points move onto the pixel
				// grid and the width stays the same.
				start = PixelAdjustPoint(start);
				end = PixelAdjustPoint(end);
			}

			var vertices = new[]
			{
				new UIVertex {position = start + v, normal = Vector3.forward, color = color},
				new UIVertex {position = end + v, normal = Vector3.forward, color = color},
				new UIVertex {position = end - v, normal = Vector3.forward, color = color},
				new UIVertex {position = start - v, normal = Vector3.forward, color = color}
			};

			vh.AddUIVertexQuad(vertices);
		}

		void UpdatePixelScaleFactor()
		{
			var localCorners = new Vector3[4];
			var worldCorners = new Vector3[4];
			rectTransform.GetLocalCorners(localCorners);
			rectTransform.GetWorldCorners(worldCorners);
			// Unity's corner order is bottom-left, top-left, top-right, bottom-right, so these
			// differences give width and height.
			var localScale = new Vector2(localCorners[2].x - localCorners[1].x, localCorners[1].y - localCorners[0].y);
			var worldSpaceScale = new Vector2(worldCorners[2].x - worldCorners[1].x, worldCorners[1].y - worldCorners[0].y);

			// Example: a rect 400 local units wide spanning 2 world units gives an x scale of 200.
			m_pixelScale = new Vector2(localScale.x / worldSpaceScale.x, localScale.y / worldSpaceScale.y); 
			// alternatively access the referenceScaleFactor field of UnityEngine.UI.CanvasScaler component
		}

		void UpdateCanvasAndScreenSize()
		{
			m_canvasMin.x = rectTransform.rect.xMin;
			m_canvasMin.y = rectTransform.rect.yMin;
			m_canvasMax.x = rectTransform.rect.xMax;
			m_canvasMax.y = rectTransform.rect.yMax;
		}

		#region Converting Plotter Coordinates
		/// <summary>
		/// Converts point from data space to canvas space.
		/// Data Space: "Space in which the data itself is expressed."
		///
		/// Space Definitions:
		///								(max)
		///	*-----------------------*	/
		///	|  Canvas               |   /
		///	|                       | /
		///	|  X              :     +/
		///	|--Canvas-Space---:---Data-Space
		///	|  0/0            :    /|
		///	|-----------------O---+ |
		///	|  graph.xMin    /YY  | |
		///	*---------------+-----/-*
		///	|				       /
		///				 (min)
		/// </summary>
		public Vector2 DataSpaceToCanvasSpace(Vector2 dataPoint)
		{
			// Remaps each axis linearly from the data range to the cached rect. Example: data 0..1
			// and rect x from -100 to 100 map x = 0.25 to 0.25 * 200 - 100 = -50.
			return new Vector2(
				(dataPoint.x - dataMin.x) / (dataMax.x - dataMin.x) * (m_canvasMax.x - m_canvasMin.x) + m_canvasMin.x,
				(dataPoint.y - dataMin.y) / (dataMax.y - dataMin.y) * (m_canvasMax.y - m_canvasMin.y) + m_canvasMin.y);
		}

		public Vector2 CanvasSpaceToDataSpace(Vector2 canvasPoint)
		{
			// This is the inverse of DataSpaceToCanvasSpace for the same cached bounds.
			return new Vector2(
				(canvasPoint.x - m_canvasMin.x) / (m_canvasMax.x - m_canvasMin.x) * (dataMax.x - dataMin.x) + dataMin.x,
				(canvasPoint.y - m_canvasMin.y) / (m_canvasMax.y - m_canvasMin.y) * (dataMax.y - dataMin.y) + dataMin.y);
		}

		public Vector2 CanvasSpaceToScreenSpace(Vector2 canvasPoint)
		{
			// Offsets the screen point of the transform's position by the canvas point, adding
			// canvas units without any scaling.
			return RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, transform.position) + canvasPoint;
		}

		public Vector2 DataSpaceToScreenSpace(Vector2 dataPoint)
		{
			return CanvasSpaceToScreenSpace(DataSpaceToCanvasSpace(dataPoint));
		}
		#endregion
	}
}
