// A stand-in for the Unity engine's API, not Unity itself: written from this project's callers,
// with only the members they call and what the host needs to build a scene and run its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude => Mathf.Sqrt(SqrMagnitude(this));
		public Vector2 normalized => magnitude > 0 ? this / magnitude : new Vector2();

		public static float SqrMagnitude(Vector2 a) => a.x * a.x + a.y * a.y;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3(0, 0, 1);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red => new Color(1, 0, 0);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int RoundToInt(float f) => (int)MathF.Round(f);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) {}
	}

	public class MultilineAttribute : Attribute
	{
		public MultilineAttribute(int lines) {}
	}

	public class SerializeField : Attribute {}

	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The required type is ignored: Unity adds the missing component, but this stub adds
		/// nothing.
		/// </summary>
		public RequireComponent(Type requiredComponent) {}
	}

	public class Object
	{
		internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public string name;

		/// <summary>Clones original with its components and children under parent, then wakes what is active.</summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			// Copies are shallow member copies. Unity points references inside the cloned
			// hierarchy at the clone, but here the copy's fields still refer to the original's
			// objects and share its lists.
			var copy = original.Clone(parent);
			copy.name = original.name + "(Clone)";
			copy.Wake();
			return copy;
		}
	}

	public class GameObject : Object
	{
		readonly List<Component> m_components = new List<Component>();

		GameObject() {}

		public GameObject(string name)
		{
			this.name = name;
			Attach(new RectTransform());
		}

		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Transform transform => (Transform)m_components[0];

		/// <summary>Adds a component as Unity's serializer leaves it (no null List fields), then wakes it if active.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T();
			for (var type = typeof(T); type != null; type = type.BaseType)
				foreach (var field in type.GetFields(Declared))
					if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)
						&& (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && field.GetValue(component) == null)
						field.SetValue(component, Activator.CreateInstance(field.FieldType));

			Attach(component);
			if (component is MonoBehaviour behaviour && activeInHierarchy)
				behaviour.Wake();
			return component;
		}

		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Unlike Unity, whose GetComponentInChildren skips inactive objects by default, this also
		/// searches inactive ones.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			var found = GetComponent<T>();
			foreach (var child in transform.children)
				if (found == null)
					found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			// Deactivating calls no OnDisable and stops no coroutines here, whereas Unity does
			// both.
			activeSelf = value;
			if (value)
				Wake();
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			m_components.Add(component);
			if (component is MonoBehaviour behaviour)
				Host.behaviours.Add(behaviour);
		}

		internal GameObject Clone(Transform parent)
		{
			var copy = new GameObject { name = name, activeSelf = activeSelf };
			foreach (var component in m_components)
				copy.Attach(component.Copy());
			copy.transform.SetParent(parent);
			foreach (var child in transform.children)
				child.gameObject.Clone(copy.transform);
			return copy;
		}

		/// <summary>Awake (once) then OnEnable for each behaviour here and below that has just become active.</summary>
		internal void Wake()
		{
			if (!activeInHierarchy) return;
			var children = transform.children.ToArray();
			foreach (var behaviour in m_components.OfType<MonoBehaviour>().ToArray())
				behaviour.Wake();
			foreach (var child in children)
				child.gameObject.Wake();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

		internal virtual Component Copy() => (Component)MemberwiseClone();
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get; private set; }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		/// <summary>Keeps the local position and scale, as SetParent(parent, false) does.</summary>
		public void SetParent(Transform parent)
		{
			this.parent?.children.Remove(this);
			this.parent = parent;
			parent?.children.Add(this);
		}

		public Vector3 lossyScale
		{
			get
			{
				if (parent == null) return localScale;
				var scale = parent.lossyScale;
				return new Vector3(scale.x * localScale.x, scale.y * localScale.y, scale.z * localScale.z);
			}
		}
		public Vector3 position => parent == null ? localPosition : parent.TransformPoint(localPosition);

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 origin = position, scale = lossyScale;
			return new Vector3(origin.x + point.x * scale.x, origin.y + point.y * scale.y, origin.z + point.z * scale.z);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 origin = position, scale = lossyScale;
			return new Vector3((point.x - origin.x) / scale.x, (point.y - origin.y) / scale.y, (point.z - origin.z) / scale.z);
		}

		internal override Component Copy()
		{
			var copy = (Transform)base.Copy();
			copy.parent = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	/// <summary>A rect of sizeDelta centred on its pivot.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

		public void GetLocalCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin);
			corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax);
			corners[3] = new Vector3(r.xMax, r.yMin);
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++)
				corners[i] = TransformPoint(corners[i]);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { routine = routine };
			Host.Step(coroutine);
			return coroutine;
		}

		/// <summary>Calls the most derived method of that name, private or inherited, if there is one.</summary>
		internal void Send(string message)
		{
			for (var type = GetType(); type != null; type = type.BaseType)
			{
				var method = type.GetMethod(message, Declared, Type.EmptyTypes);
				if (method != null)
				{
					method.Invoke(this, null);
					return;
				}
			}
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			Send("OnEnable");
		}

		internal override Component Copy()
		{
			var copy = (MonoBehaviour)base.Copy();
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Camera : Component {}

	public class Canvas : Component
	{
		public bool pixelPerfect;
		public Camera worldCamera;
	}

	/// <summary>Screen space as an overlay canvas has it: world positions are screen pixels, with or without a camera.</summary>
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint) => worldPoint;

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
	}

	public static class Time
	{
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal float resumeAt;
	}

	/// <summary>
	/// Not Unity's API: the host's part. Holds the scene's behaviours, loads serialized fields,
	/// and runs a frame: Start, Update, coroutines, then the rebuild of each dirty Graphic.
	/// </summary>
	public static class Host
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Graphic> dirtyGraphics = new List<Graphic>();

		public static void NewScene()
		{
			behaviours.Clear();
			coroutines.Clear();
			dirtyGraphics.Clear();
			Time.timeSinceLevelLoad = 0;
			Input.mousePosition = new Vector3();
		}

		/// <summary>Sets a serialized field, private ones too, as scene loading does before Awake.</summary>
		public static void SetSerializedField(Object target, string field, object value)
		{
			target.GetType().GetField(field, Object.Declared).SetValue(target, value);
		}

		public static void RunFrame(float deltaTime)
		{
			Time.timeSinceLevelLoad += deltaTime;
			var active = behaviours.Where(b => b.awoken && b.gameObject.activeInHierarchy).ToList();
			foreach (var behaviour in active.Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Send("Start");
			}
			foreach (var behaviour in active)
				behaviour.Send("Update");

			// Coroutines started during this frame's Start or Update are already in the list, so
			// one that yielded null or a zero wait steps again in the same frame, where Unity
			// would resume it in the next frame.
			foreach (var coroutine in coroutines.ToArray())
				if (Time.timeSinceLevelLoad >= coroutine.resumeAt)
				{
					coroutines.Remove(coroutine);
					Step(coroutine);
				}

			foreach (var graphic in dirtyGraphics.ToArray())
			{
				dirtyGraphics.Remove(graphic);
				graphic.Rebuild();
			}
		}

		internal static void Step(Coroutine coroutine)
		{
			if (!coroutine.routine.MoveNext()) return;
			coroutine.resumeAt = Time.timeSinceLevelLoad + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
			coroutines.Add(coroutine);
		}
	}
}
