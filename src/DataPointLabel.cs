/*
 * Shows a label at the data point picked by a PlotPicker found among its children. Awake clones
 * the label template under the picker, hides it and subscribes to plotPicked. Each pick result
 * then either hides the label or moves, fills and tints it. Text comes from the data set's own
 * formatter when it has one, otherwise from defaultFormat with x as argument 0 and y as argument
 * 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace de.solbevan.ge.Plotter
{
	/// <summary>
	/// Exemplary data point label.
	/// Shows x and y value of the nearest point of graph on pointer-press
	/// </summary>
	public class DataPointLabel : MonoBehaviour
	{
		[Header("Label Format")]
		[Multiline(2)] public string defaultFormat = "X: {0:0.##} s\nY: {1:0.##}";
		[SerializeField] GameObject labelTemplate;

		PlotPicker m_picker;
		TMP_Text m_labelText;
		Image m_labelBackground;
		GameObject m_label;

		void Awake()
		{
			m_picker = GetComponentInChildren<PlotPicker>();
			// Parenting under the picker puts the label in the same local space as
			// dataPointCanvasPosition, which the picker computes relative to the Plotter's rect on
			// that same object.
			m_label = Instantiate(labelTemplate, m_picker.transform);
			m_labelText = m_label.GetComponentInChildren<TMP_Text>();
			m_labelBackground = m_label.GetComponent<Image>();

			m_picker.plotPicked.AddListener(OnPlotPicked);
			m_label.SetActive(false);
		}

		string DefaultLabelFormatter(Vector2 dataPoint)
		{
			return string.Format(defaultFormat, dataPoint.x, dataPoint.y);
		}

		Color GetLabelColor(PlotPicker.PickResult pickResult)
		{
			return pickResult.dataset.color;
		}

		void OnPlotPicked(PlotPicker.PickResult pickResult)
		{
			if (pickResult.isValid)
			{
				m_label.SetActive(true);
				m_label.transform.localPosition = pickResult.dataPointCanvasPosition;

				// Example: with the default format, the point (1.234, 5) becomes "X: 1.23 s" and
				// "Y: 5" on two lines.
				var labelFormatter = pickResult.dataset.labelFormatter ?? DefaultLabelFormatter;
				m_labelText.text = labelFormatter(pickResult.dataPoint);
				m_labelBackground.color = GetLabelColor(pickResult);
			}
			else
				m_label.SetActive(false);
		}
	}
}
