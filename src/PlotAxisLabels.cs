/*
 * Writes the Plotter's dataMin and dataMax into four text labels, using a numeric format string
 * per axis. This happens once in Start and again whenever the plotter raises onDataBoundsChanged.
 */
using TMPro;
using UnityEngine;

namespace de.solbevan.ge.Plotter
{
	/// <summary>
	/// Exemplary script to display data min and max value in labels
	/// </summary>
	public class PlotAxisLabels : MonoBehaviour
	{
		[Header("Value Format")]
		public string xValueFormat = "F4";
		public string yValueFormat = "F4";

		[SerializeField, Header("Labels")]
		TMP_Text xMinLabel;
		[SerializeField]
		TMP_Text
			xMaxLabel,
			yMinLabel, yMaxLabel;

		Plotter m_plotter;

		void Awake()
		{
			m_plotter = GetComponentInChildren<Plotter>();
			m_plotter.onDataBoundsChanged.AddListener(HandleDataBoundsChanged);
		}

		void Start()
		{
			// The event only fires from SetDataRange, so this call shows the initial range.
			// Example: with format F4, 0.5 shows as 0.5000.
			HandleDataBoundsChanged();
		}

		void HandleDataBoundsChanged()
		{
			xMinLabel.text = m_plotter.dataMin.x.ToString(xValueFormat);
			yMinLabel.text = m_plotter.dataMin.y.ToString(yValueFormat);

			xMaxLabel.text = m_plotter.dataMax.x.ToString(xValueFormat);
			yMaxLabel.text = m_plotter.dataMax.y.ToString(yValueFormat);
		}
	}
}
