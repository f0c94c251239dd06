// Stand-in for the Unity engine's player loop, with Time, Input, Debug, Application, Cursor and
// Gizmos. EngineHost is the part a host program drives: it registers scenes, steps frames and
// sets the input for the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public MonoBehaviour target; public string method; public float next, rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Exception> errors = new List<Exception>();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static bool building, quit;
		internal static int activeScene = -1, pendingScene = -1;

		static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awake) { mb.awake = true; mb.Call("Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.Call("OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (building) return;
			foreach (var o in Tree(go).Where(o => o.activeInHierarchy).ToArray())
				foreach (var mb in o.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var o in Tree(go).Where(o => o == go || o.activeSelf).ToArray())
				foreach (var mb in o.components.OfType<MonoBehaviour>().Where(m => m.awake && m.enabled).ToArray()) mb.Call("OnDisable");
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				go.transform.SetParent(null, false);
				foreach (var o in Tree(go).ToArray())
				{
					foreach (var mb in o.components.OfType<MonoBehaviour>().Where(m => m.awake).ToArray()) mb.Call("OnDestroy");
					foreach (var c in o.components) c.destroyed = true;
					o.destroyed = true;
					objects.Remove(o);
				}
			}
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		static List<MonoBehaviour> Running() => objects.Where(o => o.activeInHierarchy)
			.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();

		static void Send(string message)
		{
			foreach (var mb in Running())
				if (!mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) mb.Call(message);
		}

		internal static void Step()
		{
			Time.time += Time.deltaTime;
			List<MonoBehaviour> starting;
			while ((starting = Running().Where(m => m.awake && !m.started).ToList()).Count > 0)
				foreach (var mb in starting)
					if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; mb.Call("Start"); }
			if (Time.timeScale > 0) Send("FixedUpdate");
			Physics.CheckTriggers();
			Send("Update");
			foreach (var b in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.enabled).ToList())
				if (!b.destroyed) b.Tick();
			Send("LateUpdate");
			foreach (var inv in invokes.Where(i => i.next <= Time.time).ToList())
			{
				if (inv.rate > 0) inv.next += inv.rate; else invokes.Remove(inv);
				if (!inv.target.destroyed) inv.target.Call(inv.method);
			}
			Input.pressed.Clear();
			if (pendingScene >= 0) { int index = pendingScene; pendingScene = -1; LoadNow(index); }
			foreach (var entry in destroyQueue.Where(d => d.time <= Time.time).ToList())
			{
				destroyQueue.Remove(entry);
				DestroyNow(entry.obj);
			}
		}

		internal static void LoadNow(int index)
		{
			foreach (var go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(go);
			invokes.RemoveAll(i => i.target.destroyed);
			AI.NavMesh.areas.Clear();
			int before = objects.Count;
			activeScene = index;
			building = true;
			try { scenes[index].build(); }
			finally { building = false; }
			foreach (var go in objects.Skip(before).Where(o => o.transform.parent == null && o.activeSelf).ToList()) Activate(go);
			SceneManager.RaiseLoaded();
		}
	}

	/// <summary>What a host program drives: scenes, frames and input.</summary>
	public static class EngineHost
	{
		public static void AddScene(string name, Action build) => Engine.scenes.Add((name, build));
		public static void Start(int sceneIndex = 0) => Engine.LoadNow(sceneIndex);
		public static void Step(int frames = 1) { for (int i = 0; i < frames && !Engine.quit; i++) Engine.Step(); }
		public static bool QuitRequested => Engine.quit;
		public static IReadOnlyList<Exception> Errors => Engine.errors;

		/// <summary>Holds an axis or button at value until it is set again; 0 lets it go.</summary>
		public static void Hold(string name, float value)
		{
			if (value == 0) { Input.axes.Remove(name); Input.held.Remove(name); }
			else { Input.axes[name] = value; Input.held.Add(name); }
		}

		/// <summary>Presses a button or key (a KeyCode name) for the next frame.</summary>
		public static void Press(string name) => Input.pressed.Add(name);

		/// <summary>Drops every object, scene and setting, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (var go in Engine.objects) go.destroyed = true;
			Engine.objects.Clear();
			Engine.destroyQueue.Clear();
			Engine.invokes.Clear();
			Engine.errors.Clear();
			Engine.scenes.Clear();
			Engine.quit = false;
			Engine.activeScene = Engine.pendingScene = -1;
			Input.axes.Clear(); Input.held.Clear(); Input.pressed.Clear();
			Time.timeScale = 1; Time.time = 0;
			AudioListener.pause = false; AudioListener.volume = 1;
			SceneManager.sceneLoaded = null;
		}
	}

	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime => 1f / 60f;
		public static float deltaTime => unscaledDeltaTime * timeScale;
		public static float time { get; internal set; }
	}

	public enum KeyCode { None, E, R, Alpha1, Alpha2, Escape }

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static bool GetButton(string buttonName) => held.Contains(buttonName) || pressed.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static string productName { get; set; } = "Game";
		public static void Quit() => Engine.quit = true;
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
