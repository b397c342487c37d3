// A stand-in for the Unity engine, which is not rebuilt: only the members the game's scripts call, with no
// pixels. Objects live in one list, GUI keeps its calls for the host to read, and the host sets Time and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		bool m_destroyed;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction takes effect at once here, whereas Unity defers Destroy to the end of the
		/// frame. A destroyed lone component is only marked and stays in its GameObject's list,
		/// unlike Unity, which removes it.
		/// </summary>
		public static void Destroy(Object o)
		{
			o.m_destroyed = true;
			if (o is GameObject g)
			{
				g.m_components.OfType<Behaviour>().ToList().ForEach(b => b.Call("OnDestroy"));
				g.m_components.ForEach(c => c.m_destroyed = true);
				g.m_components.Clear();
				GameObject.s_objects.Remove(g);
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.s_objects.SelectMany(g => g.m_components.Prepend<Object>(g)).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		public int layer;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			s_objects.Add(this);
			transform = AddComponent<Transform>();
		}

		/// <summary>
		/// Unlike Unity, which calls Awake and OnEnable as soon as a component is added to an
		/// active object, this stub calls neither.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this, name = name };
			m_components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
		public static GameObject Find(string name) { return s_objects.Find(g => g.name == name); }

		/// <summary>
		/// A method that no enabled behaviour has is skipped silently, whereas Unity's default
		/// SendMessage logs an error when nothing receives it.
		/// </summary>
		public void SendMessage(string method)
		{
			foreach (Behaviour b in m_components.OfType<Behaviour>().Where(b => b.enabled).ToList())
				b.Call(method);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.All().SelectMany(t => t.gameObject.m_components.OfType<T>()).ToArray(); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled != value) Call((m_enabled = value) ? "OnEnable" : "OnDisable"); }
		}

		internal void Call(string method)
		{
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component, IEnumerable
	{
		List<Transform> m_children = new List<Transform>();
		Transform m_parent;
		public Vector3 position;

		public Transform parent
		{
			get { return m_parent; }
			set { m_parent?.m_children.Remove(this); m_parent = value; value?.m_children.Add(this); }
		}

		public Transform Find(string name) { return m_children.Find(c => c.name == name); }
		public IEnumerator GetEnumerator() { return m_children.GetEnumerator(); }
		internal IEnumerable<Transform> All() { return m_children.SelectMany(c => c.All()).Prepend(this); }
	}

	public class Texture : Object { }

	public record struct Vector2(float x, float y);
	public record struct Vector3(float x, float y, float z);

	public record struct Rect(float x, float y, float width, float height)
	{
		public float xMin { get { return x; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < xMax && p.y >= y && p.y < yMax; }
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
	}

	public enum KeyCode { Escape }

	public static class Time
	{
		public static float time;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values, whereas Unity reports the real window size.
		/// </summary>
		public const int width = 320;
		public const int height = 240;
	}

	public static class Mathf
	{
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Abs(float v) { return Math.Abs(v); }
		public static float Sin(float v) { return MathF.Sin(v); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Clamp01(float v) { return Math.Clamp(v, 0, 1); }
	}

	public static class Debug
	{
		public static void LogWarning(object message) { Console.Error.WriteLine(message); }
	}

	// What the user did in this frame, set by the host.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static int mouseButtonUp = -1;
		public static KeyCode? keyDown;

		public static bool GetMouseButtonUp(int button) { return mouseButtonUp == button; }
		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
	}

	public record GUICall(string Method, Rect Rect, string Text, Texture Texture, Rect TexCoords, Color Color);

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static List<GUICall> Calls = new List<GUICall>();

		static void Add(string method, Rect r, string text, Texture t = null, Rect uv = default) { Calls.Add(new GUICall(method, r, text, t, uv, color)); }
		public static void DrawTexture(Rect r, Texture t) { Add("DrawTexture", r, null, t); }
		public static void DrawTextureWithTexCoords(Rect r, Texture t, Rect uv) { Add("DrawTextureWithTexCoords", r, null, t, uv); }
		public static void Label(Rect r, string text) { Add("Label", r, text); }
		public static void Box(Rect r, string text) { Add("Box", r, text); }
	}
}
