using UnityEngine;
using UnityEngine.EventSystems;

namespace de.solbevan.ge.Plotter
{
	public class PointerPlotPicker : PlotPicker, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
	{
		public bool followMouse;
		PickResult m_lastPickResult = PickResult.invalidResult;
		bool m_pointerOverGraph;

		void Update()
		{
			// Hover picking runs only while the pointer is inside the graph, as set by the enter
			// and exit handlers.
			if (!m_pointerOverGraph)
				return;

			// To get the mouse position, `ScreenPointToLocalPointInRectangle` expects a PointerEventData.
			// We have to simulate one, since this isn't a real event system.
			if (followMouse)
			{
				// Continuous following has no real event, so one is built from the mouse position
				// just to feed PerformPick.
				PointerEventData mouseEventData = new PointerEventData(EventSystem.current)
				{
					position = Input.mousePosition
				};
				PerformPick(mouseEventData, out m_lastPickResult);
			}
		}

		#region IPointerHandlers

		public void OnPointerDown(PointerEventData eventData)
		{
			// OnMouseDown is not triggered when EventSystem is missing
			PerformPick(eventData, out m_lastPickResult);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// OnMouseEnter is not triggered when EventSystem is missing
			m_pointerOverGraph = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// OnMouseExit is not triggered when EventSystem is missing
			m_pointerOverGraph = false;
			// Listeners get an invalid result so a shown label can hide once the pointer leaves.
			m_lastPickResult = PickResult.invalidResult;
			// OnMouseExit does not clear last pick result. We want to do that by sending an invalid result.
			plotPicked.Invoke(m_lastPickResult);
		}
		#endregion
	}
}
