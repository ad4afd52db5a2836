// Stand-in for the Unity engine: not the engine, only the members the game's scripts, the example
// host and the tests call, and the life cycle (Awake, OnEnable, Start, Update) run as Unity runs it.
// Nothing is drawn: objects are kept in a list, and StubEngine is the host's handle on the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// The cast to GameObject makes a component passed here throw InvalidCastException; Unity
		/// also accepts a component and keeps its whole object.
		/// </summary>
		public static void DontDestroyOnLoad (Object target)
		{
			((GameObject)target).kept = true;
		}

		/// <summary>Drops the object with its children at once; Unity waits for the end of the frame.</summary>
		public static void Destroy (Object target)
		{
			// A component passed here fails the cast; Unity's Destroy removes just that component.
			StubEngine.Destroy ((GameObject)target);
		}

		// As in Unity, a destroyed object is equal to null.
		public static bool operator == (Object a, Object b)
		{
			return Live (a) ? (object)a == (object)b : !Live (b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals (object other)
		{
			return base.Equals (other);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		static bool Live (Object o)
		{
			return (object)o != null && !o.destroyed;
		}
	}

	public class GameObject : Object
	{
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();
		internal bool kept;
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			StubEngine.objects.Add (this);
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// No OnDisable is sent when an object goes inactive, whereas Unity calls OnDisable on its
		/// enabled scripts.
		/// </summary>
		public void SetActive (bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy && !StubEngine.loading) {
				foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour> ()) {
					script.Wake ();
				}
			}
		}

		public T AddComponent<T> () where T : Component
		{
			T component = (T)Activator.CreateInstance (typeof (T), true);
			component.gameObject = this;
			components.Add (component);
			MonoBehaviour script = component as MonoBehaviour;
			if (script != null) {
				StubEngine.scripts.Add (script);
				if (activeInHierarchy && !StubEngine.loading) {
					script.Wake ();
				}
			}
			return component;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> ()
		{
			return components.OfType<T> ().ToArray ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			List<T> found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}

		void Collect<T> (List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			found.AddRange (components.OfType<T> ());
			foreach (Transform child in transform.children) {
				child.gameObject.Collect (found, includeInactive);
			}
		}

		public static GameObject Find (string name)
		{
			return StubEngine.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T> (includeInactive);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;

		public static void print (object message)
		{
			Console.WriteLine (message);
		}

		internal void Wake ()
		{
			if (!awake) {
				awake = true;
				Send ("Awake");
			}
			Send ("OnEnable");
		}

		internal void Send (string message)
		{
			MethodInfo method = GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke (this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		public Vector3 localPosition { get; set; }

		public Transform parent {
			get { return parentTransform; }
			// Only the link changes, and localPosition stays as it was; Unity's parent setter
			// keeps the world position and adjusts localPosition instead.
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public static readonly Vector3 zero = new Vector3 (0, 0, 0);

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static implicit operator Vector2 (Vector3 v)
		{
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class SpriteRenderer : Component
	{
		public Bounds bounds;
	}

	public class Sprite : Object
	{
	}

	public class AudioSource : Component
	{
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	/// <summary>An orthographic camera; screen (0,0) is the bottom-left corner.</summary>
	public class Camera : Component
	{
		public float orthographicSize = 5;
		/// <summary>
		/// These are fixed at 1280 by 720 and writable here; in Unity both are read-only and give
		/// the camera's actual pixel size.
		/// </summary>
		public int pixelWidth = 1280, pixelHeight = 720;

		public static Camera main {
			// This is the first active object that holds a Camera; Unity's Camera.main is the
			// first enabled camera tagged MainCamera.
			get { return StubEngine.objects.Where (o => o.activeInHierarchy).Select (o => o.GetComponent<Camera> ()).FirstOrDefault (c => c != null); }
		}

		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			float halfWidth = orthographicSize * pixelWidth / pixelHeight;
			return transform.localPosition + new Vector3 ((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * orthographicSize, position.z);
		}
	}

	public static class Time
	{
		public static float timeScale = 1;

		public static float deltaTime {
			get { return StubEngine.frameTime * timeScale; }
		}
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random ();

		public static float value {
			get { return (float)generator.NextDouble (); }
		}

		/// <summary>As Unity's integer Range, max is left out.</summary>
		public static int Range (int min, int max)
		{
			return generator.Next (min, max);
		}
	}

	public static class Mathf
	{
		public static float Round (float f)
		{
			return (float)Math.Round (f);
		}
	}

	/// <summary>Saved to PlayerPrefs.txt in the working directory, and read back on first use.</summary>
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int> ();
					if (File.Exists (file)) {
						foreach (string[] pair in File.ReadAllLines (file).Select (line => line.Split ('='))) {
							values [pair [0]] = int.Parse (pair [1]);
						}
					}
				}
				return values;
			}
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Values [key] = value;
		}

		public static void Save ()
		{
			File.WriteAllLines (file, Values.Select (pair => pair.Key + "=" + pair.Value));
		}

		public static void DeleteAll ()
		{
			values = new Dictionary<string, int> ();
		}
	}

	public enum RuntimePlatform
	{
		Android
	}

	public static class Application
	{
		/// <summary>The platform the game is built for.</summary>
		public static RuntimePlatform platform {
			// This is always Android, wherever the host runs; Unity reports the platform the
			// player is running on.
			get { return RuntimePlatform.Android; }
		}

		public static void OpenURL (string url)
		{
			// This only prints the URL; Unity hands it to the platform to open.
			Console.WriteLine ("OpenURL: " + url);
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static bool GetKeyUp (KeyCode key)
		{
			return StubEngine.keysUp.Contains (key);
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class SpaceAttribute : Attribute
	{
	}

	/// <summary>The host's handle on the stand-in: scenes, frames and keys.</summary>
	public static class StubEngine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour> ();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode> ();
		static HashSet<KeyCode> keysPending = new HashSet<KeyCode> ();
		internal static float frameTime;
		internal static bool loading;

		public static IEnumerable<GameObject> Objects {
			get { return objects; }
		}

		public static void RegisterScene (string sceneName, Action build)
		{
			scenes [sceneName] = build;
		}

		/// <summary>The key is released during the next frame.</summary>
		public static void ReleaseKey (KeyCode key)
		{
			keysPending.Add (key);
		}

		/// <summary>Steps one frame: Start for the scripts that have not started, then Update.</summary>
		public static void Frame (float seconds)
		{
			frameTime = seconds;
			keysUp = keysPending;
			keysPending = new HashSet<KeyCode> ();
			MonoBehaviour[] running = scripts.ToArray ();
			foreach (MonoBehaviour script in running.Where (s => !s.started && s.gameObject.activeInHierarchy)) {
				script.started = true;
				script.Send ("Start");
			}
			foreach (MonoBehaviour script in running) {
				if (script.started && script.gameObject.activeInHierarchy) {
					script.Send ("Update");
				}
			}
			keysUp.Clear ();
		}

		/// <summary>Drops every object, kept ones too, and sets time running; for tests.</summary>
		public static void Reset ()
		{
			Drop (o => true);
			Time.timeScale = 1;
		}

		internal static void Load (string sceneName)
		{
			Drop (o => !Root (o).kept);
			loading = true;
			scenes [sceneName] ();
			loading = false;
			foreach (MonoBehaviour script in scripts.ToArray ().Where (s => !s.awake && s.gameObject.activeInHierarchy)) {
				script.Wake ();
			}
		}

		static GameObject Root (GameObject o)
		{
			return o.transform.parent == null ? o : Root (o.transform.parent.gameObject);
		}

		internal static void Destroy (GameObject target)
		{
			Drop (o => Within (o, target));
		}

		static bool Within (GameObject o, GameObject target)
		{
			return (object)o == target || o.transform.parent != null && Within (o.transform.parent.gameObject, target);
		}

		static void Drop (Func<GameObject, bool> dropped)
		{
			foreach (GameObject o in objects.Where (dropped).ToArray ()) {
				o.destroyed = true;
				o.SetActive (false);
				o.components.ForEach (c => c.destroyed = true);
				objects.Remove (o);
			}
			scripts.RemoveAll (s => s.destroyed);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite;
	}

	public class Text : Component
	{
		public string text;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Drops every object not kept by DontDestroyOnLoad, then builds the named scene.</summary>
		public static void LoadScene (string sceneName)
		{
			// The scene is built at once, within this call; Unity finishes a LoadScene in the next
			// frame.
			StubEngine.Load (sceneName);
		}
	}
}
