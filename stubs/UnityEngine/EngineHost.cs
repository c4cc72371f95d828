// Stand-in of the Unity engine (the player loop): not Unity API. The host registers its scenes and
// prefabs here, runs frames and sets the mouse and keys; the engine stand-in calls the scripts'
// Awake, OnEnable, Start, Update, coroutines, Invoke and mouse messages as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>(), invokes = new List<Coroutine>();
		internal static int frame;
		internal static bool building;
		internal static Vector3 mouse;
		internal static KeyCode keyUp;
		internal static string pendingScene;
		internal static int pendingFrame;
		internal static AsyncOperation pendingLoad;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static List<Action> later = new List<Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static KeyCode nextKey;
		static bool mouseDown, mouseWasDown;
		static GameObject mouseTarget;

		/// <summary>True once Application.Quit was called.</summary>
		public static bool quit { get; internal set; }
		/// <summary>How many exceptions the scripts have thrown (each is printed, as Unity logs them).</summary>
		public static int errors { get; private set; }
		/// <summary>The file that keeps PlayerPrefs between starts; none (null): kept in memory only.</summary>
		public static string prefsFile;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Keeps a GameObject tree outside the scene, for Resources.Load and Instantiate.</summary>
		public static void RegisterPrefab(string path, GameObject root)
		{
			root.prefab = true;
			foreach (Transform t in root.Descendants()) t.gameObject.prefab = true;
			prefabs[path] = root;
		}

		/// <summary>Runs build with no Awake; then the new active objects get Awake and OnEnable.</summary>
		public static void Build(Action build)
		{
			int first = objects.Count;
			building = true;
			try { build(); } finally { building = false; }
			foreach (GameObject go in objects.Skip(first).ToArray())
				if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep && !go.prefab) DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			Application.loadedLevelName = name;
			Build(scenes[name]);
		}

		public static void SetMouse(Vector3 position, bool down) { mouse = position; mouseDown = down; }
		public static void KeyUp(KeyCode key) { nextKey = key; }

		public static void ApplicationPause(bool pause)
		{
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationPause", pause, true);
		}

		public static IEnumerable<GameObject> Roots() { return Live().Where(o => o.transform.parent == null); }

		/// <summary>Runs one frame of the given length in seconds.</summary>
		public static void Frame(float seconds)
		{
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.now += Time.deltaTime;
			keyUp = nextKey;
			nextKey = KeyCode.None;
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action a in due) a();

			// Only OnMouseDown, OnMouseDrag and OnMouseUp are sent; Unity also sends OnMouseEnter,
			// OnMouseOver, OnMouseExit and OnMouseUpAsButton.
			if (mouseDown && !mouseWasDown)
			{
				RaycastHit hit;
				mouseTarget = Physics.Raycast(Camera.main.ScreenPointToRay(mouse), out hit, 10) ? hit.collider.gameObject : null;
				if (mouseTarget) mouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			else if (mouseDown && mouseTarget) mouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			else if (!mouseDown && mouseWasDown)
			{
				if (mouseTarget) mouseTarget.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				mouseTarget = null;
			}
			mouseWasDown = mouseDown;

			foreach (MonoBehaviour mb in Behaviours())
				if (mb.awoken && !mb.started && mb.enabled) { mb.started = true; Call(mb, "Start", null, false); }
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Update", null, false);

			foreach (Coroutine c in routines.ToArray())
				if (!c.stopped && (c.owner.destroyed || (frame >= c.readyFrame && Time.now >= c.resumeAt))) Step(c);
			routines.RemoveAll(c => c.stopped);
			foreach (Coroutine i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (frame < i.readyFrame || Time.now < i.resumeAt || !invokes.Contains(i)) continue;
				if (i.repeat < 0) invokes.Remove(i);
				else i.resumeAt += i.repeat;
				Call(i.owner, i.name, null, false);
			}

			foreach (var d in destroys.ToArray())
				if (d.Value <= Time.now) { destroys.Remove(d); DestroyNow(d.Key); }
			objects.RemoveAll(o => o.destroyed);
			keyUp = KeyCode.None;
			if (pendingScene != null && frame >= pendingFrame)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
				if (pendingLoad != null) pendingLoad.isDone = true;
				pendingLoad = null;
			}
		}

		/// <summary>Forgets every object, routine and time, and reads the saved prefs again: a new start of the program.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); later.Clear(); prefabs.Clear();
			frame = 0; Time.now = 0; Time.timeScale = 1; quit = false; errors = 0;
			pendingScene = null; pendingLoad = null; mouseDown = mouseWasDown = false; mouseTarget = null;
			nextKey = keyUp = KeyCode.None;
			PlayerPrefs.Load();
		}

		internal static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed && !o.prefab).ToArray(); }

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Live().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
		}

		static IEnumerable<Transform> Descendants(this GameObject go)
		{
			foreach (Transform t in go.transform)
			{
				yield return t;
				foreach (Transform d in t.gameObject.Descendants()) yield return d;
			}
		}

		internal static void Activate(GameObject go)
		{
			if (building || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Wake((MonoBehaviour)c);
			foreach (Transform child in go.transform) Activate(child.gameObject);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null, false); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
		}

		/// <summary>
		/// Stops the scripts' coroutines but sends no OnDisable, unlike Unity, which calls
		/// OnDisable on each enabled script when its object goes inactive.
		/// </summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components) if (c is MonoBehaviour) StopRoutines((MonoBehaviour)c);
			foreach (Transform child in go.transform) Deactivate(child.gameObject);
		}

		internal static void DestroyLater(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + delay)); }

		/// <summary>
		/// Marks the object, its children and their components destroyed without calling OnDisable
		/// or OnDestroy, which Unity sends to the scripts of a destroyed object.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
				return;
			}
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			go.transform.parent = null;
		}

		internal static void Later(Action action) { later.Add(action); }

		internal static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[key] = m;
		}

		/// <summary>Calls a script's method by name, as Unity's messages do; returns whether it had one.</summary>
		internal static bool Call(object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return false;
			try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { hasArg ? arg : null }); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		static void LogException(Exception e)
		{
			errors++;
			Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (c.owner.destroyed || !c.routine.MoveNext()) { c.stopped = true; return; }
			}
			catch (Exception e) { c.stopped = true; LogException(e); return; }
			// Any yield value other than WaitForSeconds, such as a nested coroutine or an
			// AsyncOperation, resumes on the next frame; Unity waits for the nested routine or the
			// load to finish.
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.readyFrame = frame + 1;
			c.resumeAt = wait == null ? 0 : Time.now + wait.seconds;
		}

		internal static void StopRoutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in routines) if (c.owner == owner) c.stopped = true;
		}
	}
}
