// A stand-in for Unity's UI, event and TextMeshPro APIs, not Unity itself: written from this
// project's callers, with only the members they call. No pixels are drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color color;
	}

	/// <summary>Collects a Graphic's quads; the host keeps them for reading after the rebuild.</summary>
	public class VertexHelper
	{
		public readonly List<UIVertex[]> quads = new List<UIVertex[]>();

		public void Clear() => quads.Clear();
		public void AddUIVertexQuad(UIVertex[] verts) => quads.Add((UIVertex[])verts.Clone());
	}

	public abstract class Graphic : MonoBehaviour
	{
		public Color color;

		/// <summary>Not Unity's API: the mesh of the last rebuild.</summary>
		public VertexHelper mesh { get; private set; }

		public RectTransform rectTransform => (RectTransform)transform;

		public Canvas canvas
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() is Canvas found)
						return found;
				return null;
			}
		}

		protected virtual void OnEnable() => SetAllDirty();

		public virtual void SetAllDirty() => SetVerticesDirty();

		public virtual void SetVerticesDirty()
		{
			if (!Host.dirtyGraphics.Contains(this))
				Host.dirtyGraphics.Add(this);
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

		/// <summary>Rounds a local point to whole screen pixels.</summary>
		public Vector2 PixelAdjustPoint(Vector2 point)
		{
			Vector3 screen = rectTransform.TransformPoint(point);
			return rectTransform.InverseTransformPoint(new Vector3(Mathf.RoundToInt(screen.x), Mathf.RoundToInt(screen.y)));
		}

		internal void Rebuild()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			mesh = vh;
		}
	}

	public class Image : Graphic {}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		UnityAction m_calls;

		public void AddListener(UnityAction call) => m_calls += call;
		public void Invoke() => m_calls?.Invoke();
	}

	public class UnityEvent<T0>
	{
		UnityAction<T0> m_calls;

		public void AddListener(UnityAction<T0> call) => m_calls += call;
		public void Invoke(T0 arg0) => m_calls?.Invoke(arg0);
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem) {}
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.MonoBehaviour
	{
		public string text;
	}
}
