// Stand-in of the Unity engine: the frame loop. This is the one part that Unity itself does not
// offer as API: the start and the tests drive the engine through EngineHost (Step, Run, Reset);
// the game's code never calls it. Each frame calls the Unity messages by name as the engine does:
// Start before a script's first Update, then FixedUpdate, Update, coroutines, LateUpdate, the camera
// scripts' OnPreRender and OnPostRender, OnGUI, and at the end of the frame the pending destroys and
// level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> liveObjects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

		/// <summary>The frame step, in seconds of game time before Time.timeScale.</summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>True once Application.Quit was called.</summary>
		public static bool quitRequested { get; internal set; }

		/// <summary>
		/// Called with a level's name when its load finishes, after the unload: a test builds the
		/// objects of that scene here, as the engine would load them. Reset clears it.
		/// </summary>
		public static Action<string> levelLoaded;

		/// <summary>Holds or releases a key from the next read on.</summary>
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

		/// <summary>Holds or releases the left mouse button (Fire1) from the next read on.</summary>
		public static void SetMouseButton(bool down) { Input.SetMouseButton(down); }

		/// <summary>Sets an input axis (e.g. a gamepad stick's "Horizontal") from the next read on.</summary>
		public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }

		/// <summary>
		/// Runs the game as the given player (Application.platform; an editor platform makes
		/// Application.isEditor true) until the next Reset, which goes back to LinuxPlayer.
		/// </summary>
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

		/// <summary>
		/// Forgets every object, the time, the input state, the level and the platform, and points the
		/// prefs store at a folder of the caller's (null keeps GAME_PERSISTENT_DATA_PATH or the default).
		/// </summary>
		public static void Reset(string persistentDataPath)
		{
			// Objects of the last run compare equal to null from here on, as in a new run, so no
			// static reference kept by the game carries one over.
			foreach (GameObject go in liveObjects)
			{
				go.isDestroyed = true;
				foreach (Component c in go.components)
					c.isDestroyed = true;
			}
			liveObjects.Clear();
			pendingDestroys.Clear();
			pendingLoads.Clear();
			quitRequested = false;
			levelLoaded = null;
			Time.Reset();
			Input.Reset();
			Application.Reset(persistentDataPath);
			PlayerPrefs.Reload();
		}

		/// <summary>
		/// Makes an object built inactive (its fields set) a prefab asset, as a test needs for what a
		/// scene links to: it and its children leave the scene, so no message reaches them and no
		/// Find sees them, and they count as active, so Instantiate gives active, awake copies.
		/// </summary>
		public static void MakePrefab(GameObject go)
		{
			go.activeSelf = true;
			liveObjects.Remove(go);
			foreach (Transform child in go.transform.children)
				MakePrefab(child.gameObject);
		}

		/// <summary>Runs frames until Application.Quit or until the frame count is reached.</summary>
		public static int Run(int frames)
		{
			int ran = 0;
			while (ran < frames && !quitRequested)
			{
				Step();
				ran++;
			}
			if (quitRequested)
			{
				foreach (Component c in AllComponents())
					Call(c, "OnApplicationQuit");
				// As Unity does when the player quits, the prefs are written to disk.
				PlayerPrefs.Save();
			}
			return ran;
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			foreach (MonoBehaviour b in RunningBehaviours())
				if (!b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in RunningBehaviours())
				Call(b, "FixedUpdate");
			foreach (MonoBehaviour b in RunningBehaviours())
				Call(b, "Update");
			foreach (MonoBehaviour b in AllBehaviours())
				foreach (Coroutine c in b.coroutines.ToArray())
					if (b.gameObject.active && !c.done && c.Ready())
						c.MoveNext();
			foreach (MonoBehaviour b in RunningBehaviours())
				Call(b, "LateUpdate");
			// Rendering: the scripts on each enabled camera hear OnPreRender and OnPostRender.
			foreach (MonoBehaviour b in RunningBehaviours())
			{
				Camera camera = b.gameObject.camera;
				if (camera != null && camera.enabled)
				{
					Call(b, "OnPreRender");
					Call(b, "OnPostRender");
				}
			}
			foreach (MonoBehaviour b in RunningBehaviours())
				Call(b, "OnGUI");
			EndOfFrame();
			Input.EndFrame();
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
				if (d.Value <= Time.time)
				{
					pendingDestroys.Remove(d);
					if (!d.Key.isDestroyed)
						DestroyNow(d.Key);
				}
			foreach (AsyncOperation load in pendingLoads.ToArray())
			{
				pendingLoads.Remove(load);
				Application.FinishLoad(load);
				if (levelLoaded != null)
					levelLoaded(load.levelName);
			}
		}

		internal static void Register(GameObject go) { liveObjects.Add(go); }

		internal static List<GameObject> LiveObjects() { return new List<GameObject>(liveObjects); }

		static List<Component> AllComponents()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in liveObjects)
				all.AddRange(go.components);
			return all;
		}

		static List<MonoBehaviour> AllBehaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (Component c in AllComponents())
				if (c is MonoBehaviour && !c.isDestroyed)
					all.Add((MonoBehaviour)c);
			return all;
		}

		// Behaviours that take part in the frame: awake, enabled, on an active object. The list is
		// read afresh for each message, so objects made during a message join the next one.
		static IEnumerable<MonoBehaviour> RunningBehaviours()
		{
			foreach (MonoBehaviour b in AllBehaviours())
				if (!b.isDestroyed && b.awoken && b.enabled && b.gameObject.active)
					yield return b;
		}

		internal static void Activate(GameObject go, bool hierarchy)
		{
			if (!go.active)
				return;
			foreach (Component c in go.components.ToArray())
				Awake(c);
			if (hierarchy)
				foreach (Transform child in go.transform.children.ToArray())
					Activate(child.gameObject, true);
		}

		internal static void Awake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c is Behaviour && ((Behaviour)c).enabled && !c.isDestroyed && c.gameObject.active)
				Call(c, "OnEnable");
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour && c.awoken && ((Behaviour)c).enabled)
					Call(c, "OnDisable");
				if (c is MonoBehaviour)
					((MonoBehaviour)c).StopCoroutines();
			}
		}

		internal static void ScheduleDestroy(Object obj, float when)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				if (go.active)
					Deactivate(go);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				go.transform.SetParentLocal(null);
				go.isDestroyed = true;
				liveObjects.Remove(go);
			}
			else if (component != null)
			{
				if (component is Transform)
					return;
				if (component is Behaviour && component.awoken && ((Behaviour)component).enabled && component.gameObject.active)
					Call(component, "OnDisable");
				if (component is MonoBehaviour)
					((MonoBehaviour)component).StopCoroutines();
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
			}
			else
				obj.isDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.awoken && !c.isDestroyed)
				Call(c, "OnDestroy");
			c.isDestroyed = true;
		}

		// Destroys every object that was not kept with DontDestroyOnLoad, as a level load does.
		internal static void UnloadLevel()
		{
			foreach (GameObject go in LiveObjects())
				if (!go.isDestroyed && go.transform.parent == null && !go.keptOnLoad)
					DestroyNow(go);
		}

		internal static bool Call(Component c, string methodName) { return Call(c, methodName, null); }

		/// <summary>Calls a Unity message by name, public or not, as the engine does.</summary>
		internal static bool Call(Component c, string methodName, object value)
		{
			MethodInfo method = FindMethod(c.GetType(), methodName, value != null);
			if (method == null)
				return false;
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			object result;
			try
			{
				result = method.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			if (result is IEnumerator && c is MonoBehaviour)
				((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			return true;
		}

		static MethodInfo FindMethod(Type type, string methodName, bool withValue)
		{
			string key = type.FullName + ":" + methodName + ":" + withValue;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && m.GetParameters().Length <= 1
						&& (found == null || (m.GetParameters().Length == 1) == withValue))
						found = m;
			methodCache[key] = found;
			return found;
		}
	}
}
