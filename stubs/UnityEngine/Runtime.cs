// Stand-in of the Unity engine (application, time, input, resources, prefs, physics and the plain
// components the scripts use): written from the game's callers so that the scripts build and run on
// plain .NET. It draws and plays nothing; art loads as blank placeholders named by their path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Always Android here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage
		{
			// Only Korean or English, unlike Unity, which reports any system language.
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
		}
		public static string loadedLevelName { get; internal set; }
		// The scene loads at the end of this frame; an asynchronous load, at the end of the next one.
		public static void LoadLevel(string name) { EngineHost.pendingScene = name; EngineHost.pendingFrame = EngineHost.frame; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			EngineHost.pendingFrame++;
			return EngineHost.pendingLoad = new AsyncOperation();
		}
		public static void Quit() { EngineHost.quit = true; }
	}

	public static class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.mouse; } }
		/// <summary>
		/// Always empty, so no touch input reaches the scripts.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.keyUp == key; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// Registered prefabs, text assets from the output's Resources folder, else a blank placeholder.
		public static Object Load(string path, System.Type type)
		{
			GameObject prefab;
			if (EngineHost.prefabs.TryGetValue(path, out prefab)) return prefab;
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".csv");
			if ((type == null || type == typeof(TextAsset)) && File.Exists(file))
				return new TextAsset(File.ReadAllText(file)) { name = path };
			// Unlike Unity, a missing asset of another Object type gives a blank object, not null.
			if (type == null || !typeof(Object).IsAssignableFrom(type) || type == typeof(TextAsset) || type == typeof(GameObject)) return null;
			Object blank = (Object)System.Activator.CreateInstance(type, true);
			blank.name = path;
			return blank;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		// Each change is written to the host's EngineHost.prefsFile, one "key value" a line, when it names one.
		public static void SetInt(string key, int value)
		{
			ints[key] = value;
			if (EngineHost.prefsFile != null) File.WriteAllLines(EngineHost.prefsFile, ints.Select(p => p.Key + " " + p.Value.ToString(CultureInfo.InvariantCulture)));
		}
		// At a start: what the file holds, else nothing saved.
		internal static void Load()
		{
			ints.Clear();
			if (EngineHost.prefsFile == null || !File.Exists(EngineHost.prefsFile)) return;
			foreach (string[] pair in File.ReadAllLines(EngineHost.prefsFile).Select(l => l.Split(' ')))
				ints[pair[0]] = int.Parse(pair[1], CultureInfo.InvariantCulture);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
		public static void LogError(object message) { System.Console.Error.WriteLine(message); }
	}

	public static class Physics
	{
		// The front-most active box collider whose world box holds the ray's x and y.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			// Ignores the ray's direction and maxDistance, unlike Unity's Raycast.
			hit = new RaycastHit();
			float front = float.MaxValue;
			foreach (GameObject go in EngineHost.Live())
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !box.enabled || !go.activeInHierarchy) continue;
				Vector3 s = go.transform.lossyScale, c = go.transform.position + Vector3.Scale(box.center, s);
				if (Mathf.Abs(ray.origin.x - c.x) <= Mathf.Abs(box.size.x * s.x) / 2 && Mathf.Abs(ray.origin.y - c.y) <= Mathf.Abs(box.size.y * s.y) / 2 && c.z < front)
				{
					front = c.z;
					hit.collider = box;
				}
			}
			return hit.collider != null;
		}
	}

	public class Camera : Behaviour
	{
		static Camera mainCamera = new Camera();
		/// <summary>
		/// One fixed camera that is never null, not the scene's camera tagged MainCamera as in
		/// Unity.
		/// </summary>
		public static Camera main { get { return mainCamera; } }
		// Screen coordinates are world x and y.
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, -1000), Vector3.forward); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material ownMaterial;
		public Material material { get { return ownMaterial ?? (ownMaterial = new Material()); } }
		/// <summary>
		/// A box of size lossyScale at the position, not the mesh's world bounds as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override void OnCloned() { ownMaterial = null; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null, unlike Unity, which gives null for an unknown shader name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color { get; set; } = Color.white;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public void CrossFade(string stateName, float transitionDuration) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true once set, since nothing ends playback; PlayOneShot and CrossFade do
		/// nothing.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip oneShot) { }
	}

	public class AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className + "." + fieldName); }
		public void Call(string methodName, params object[] args)
		{
			if (className == "com.unity3d.player.UnityPlayer.currentActivity" && methodName == "ToNative")
				com.unity3d.player.UnityPlayerActivity.ToNative((string)args[0], (string)args[1]);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
