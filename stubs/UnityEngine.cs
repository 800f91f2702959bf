// Stand-in for the Unity engine, written from this project's calls alone: objects, components and
// their messages run in this process, with no renderer, no scene files and no sound device.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// A component leaves its object; an object leaves the scene. Both get OnDisable.
		/// </summary>

		static public void Destroy (Object obj)
		{
			Component c = obj as Component;
			if (c != null) c.gameObject.Remove(c);
			else ((GameObject)obj).Remove(null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool mAwake, mStarted;

		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T>(); }

		internal void Call (string method, params object[] args)
		{
			MethodInfo mi = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (mi != null) mi.Invoke(this, args);
		}
	}

	public class Transform : Component
	{
		public Transform parent;
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// The stand-in has no clock to wait on: the method runs at once.
		/// </summary>

		public void Invoke (string method, float delay) { Call(method); }
	}

	public class GameObject : Object
	{
		static List<GameObject> mLive = new List<GameObject>();
		static System.Diagnostics.Stopwatch mClock = System.Diagnostics.Stopwatch.StartNew();
		List<Component> mComponents = new List<Component>();
		bool mActive = true;
		public Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			mComponents.Add(transform);
			mLive.Add(this);
		}

		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool active)
		{
			bool was = activeInHierarchy;
			mActive = active;
			Changed(was);
		}

		void Changed (bool was)
		{
			bool now = activeInHierarchy;
			if (now == was) return;
			foreach (Component c in mComponents.ToArray()) if (now) Enable(c); else c.Call("OnDisable");
			foreach (GameObject go in mLive.ToArray()) if (go.transform.parent == transform) go.Changed(go.mActive && was);
		}

		static void Enable (Component c)
		{
			if (!c.mAwake) { c.mAwake = true; c.Call("Awake"); }
			c.Call("OnEnable");
			if (!c.mStarted) { c.mStarted = true; c.Call("Start"); }
		}

		/// <summary>
		/// Removes a component, or the whole object from the scene when the component is null.
		/// </summary>

		internal void Remove (Component c)
		{
			if (c == null) { SetActive(false); mLive.Remove(this); }
			else if (mComponents.Remove(c) && activeInHierarchy) c.Call("OnDisable");
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			mComponents.Add(c);
			if (activeInHierarchy) Enable(c);
			return c;
		}

		public T GetComponent<T> () where T : class
		{
			foreach (Component c in mComponents) if (c is T) return c as T;
			return null;
		}

		/// <summary>
		/// Calls the method of that name, whatever its access, on each component that has one.
		/// </summary>

		public void SendMessage (string method, params object[] args)
		{
			foreach (Component c in mComponents.ToArray()) c.Call(method, args);
		}

		/// <summary>
		/// The host's part: a message to every active object.
		/// </summary>

		static public void Broadcast (string method, params object[] args)
		{
			foreach (GameObject go in mLive.ToArray()) if (go.activeInHierarchy) go.SendMessage(method, args);
		}

		/// <summary>
		/// The host's part: one frame, Update on every active component.
		/// </summary>

		static public void RunFrame ()
		{
			Time.deltaTime = (float)mClock.Elapsed.TotalSeconds;
			mClock.Restart();
			Broadcast("Update");
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static public Color white { get { return new Color(1f, 1f, 1f); } }
		static public Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }
		static public Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }

		static public Color Lerp (Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public struct Vector3
	{
		public float x, y, z;
	}

	public enum KeyCode { Slash, R, Return }

	public class AudioClip : Object { }

	static public class PlayerPrefs
	{
		static Dictionary<string, int> mInts = new Dictionary<string, int>();

		static public int GetInt (string key, int def = 0)
		{
			int val;
			return mInts.TryGetValue(key, out val) ? val : def;
		}

		static public void SetInt (string key, int val) { mInts[key] = val; }
	}

	static public class Debug
	{
		static public void Log (object text) { System.Console.WriteLine(text); }
	}

	static public class Mathf
	{
		static public int Max (int a, int b) { return a > b ? a : b; }
	}

	static public class Time
	{
		static public float deltaTime;
	}
}
