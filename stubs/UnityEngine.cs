// Stand-in for the Unity engine: the part of UnityEngine the screens use, run outside the editor.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { Android, IPhonePlayer }
	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	public class Object
	{
		public string name;
		internal bool destroyed;
		internal bool keepOnLoad;
		internal static List<GameObject> scene = new List<GameObject>();

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here; any other Object fails the cast, while Unity
			// also copies components and assets.
			GameObject copy = ((GameObject)original).Clone(null);
			copy.name = original.name + "(Clone)";
			if (copy.activeInHierarchy)
			{
				copy.Changed(true);
			}
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// Ends the object at once, where Unity destroys it after the current Update loop. A
			// component passed in is left attached here, while Unity removes it.
			GameObject go = obj as GameObject;
			if (go)
			{
				go.End();
			}
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			obj.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(System.Type type)
		{
			return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c)).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		private Transform _transform = new Transform();
		private bool active = true;
		private bool asset;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			Attach(_transform);
			if (!asset)
			{
				scene.Add(this);
			}
		}

		public Transform transform { get { return _transform; } }

		public bool activeInHierarchy
		{
			get { return active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy && c is Behaviour)
			{
				((Behaviour)c).Wake();
			}
			return c;
		}

		private void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				Changed(value);
			}
		}

		/// <summary>
		/// Sends Awake and OnEnable, or OnDisable, down the part of the tree that is active.
		/// </summary>
		internal void Changed(bool on)
		{
			foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
			{
				if (on)
				{
					b.Wake();
				}
				else
				{
					Messages.Send(b, "OnDisable", null);
				}
			}
			foreach (Transform t in transform.children.ToArray())
			{
				if (t.gameObject.active)
				{
					t.gameObject.Changed(on);
				}
			}
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name, false);
			copy.active = active;
			copy.transform.parent = parent;
			copy.transform.position = transform.position;
			copy.transform.localScale = transform.localScale;
			// Components are shallow copies, so a field that points into the cloned tree still
			// points at the original. Unity points such a field at the copy.
			foreach (Component c in components.Skip(1))
			{
				copy.Attach(c.Copy());
			}
			foreach (Transform t in transform.children)
			{
				t.gameObject.Clone(copy.transform);
			}
			return copy;
		}

		internal void End()
		{
			if (activeInHierarchy)
			{
				Changed(false);
			}
			foreach (Transform t in transform.children.ToArray())
			{
				t.gameObject.End();
			}
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			scene.Remove(this);
			transform.parent = null;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					received |= Messages.Send(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, options);
			foreach (Transform t in transform.children.ToArray())
			{
				t.gameObject.BroadcastMessage(methodName, value, options);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		internal Component Copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal List<Transform> children = new List<Transform>();
		private Transform _parent;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null)
				{
					_parent.children.Remove(this);
				}
				_parent = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public Transform FindChild(string childName)
		{
			return children.FirstOrDefault(t => t.gameObject.name == childName);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	public class Behaviour : Component
	{
		private bool awake;
		internal bool started;

		internal void Wake()
		{
			if (!awake)
			{
				awake = true;
				Messages.Send(this, "Awake", null);
			}
			Messages.Send(this, "OnEnable", null);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Frames.timers.Add(new KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>(Time.time + time,
				new KeyValuePair<MonoBehaviour, string>(this, methodName)));
		}

		/// <summary>
		/// Runs the routine to its first yield now, then a step each frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			// Whatever the routine yields is ignored here, so each step takes one frame. Unity
			// waits out a yielded WaitForSeconds or nested coroutine.
			if (routine.MoveNext())
			{
				Frames.routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>
	/// Finds a message's method by name on the component's own type, private and `new` ones included.
	/// </summary>
	internal static class Messages
	{
		public static bool Send(Component target, string methodName, object value)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == methodName && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))))
					{
						try
						{
							m.Invoke(target, ps.Length == 0 ? null : new object[] { value });
						}
						catch (TargetInvocationException e)
						{
							ExceptionDispatchInfo.Capture(e.InnerException).Throw();
						}
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Unity's player loop: the example and the tests run frames through it.
	/// </summary>
	public static class Frames
	{
		public const float STEP = 0.02f;
		internal static List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>> timers = new List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>>();
		internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

		/// <summary>
		/// Start, FixedUpdate and Update on each active behaviour, then the Invoke timers that are due and a
		/// step of each coroutine.
		/// </summary>
		public static void Step()
		{
			// Every frame here lasts exactly 0.02 s and runs one FixedUpdate per Update, with no
			// LateUpdate. In Unity, FixedUpdate keeps its own timestep and may run zero or more
			// times a frame.
			Time.deltaTime = STEP;
			Time.time += STEP;
			Behaviour[] live = Object.FindObjectsOfType(typeof(Behaviour)).Cast<Behaviour>().ToArray();
			foreach (Behaviour b in live.Where(b => b && !b.started))
			{
				b.started = true;
				Messages.Send(b, "Start", null);
			}
			foreach (string message in new string[] { "FixedUpdate", "Update" })
			{
				foreach (Behaviour b in live.Where(b => b && b.started))
				{
					Messages.Send(b, message, null);
				}
			}
			foreach (var timer in timers.Where(t => t.Key <= Time.time).ToArray())
			{
				timers.Remove(timer);
				if (timer.Value.Key)
				{
					Messages.Send(timer.Value.Key, timer.Value.Value, null);
				}
			}
			foreach (var routine in routines.ToArray())
			{
				if (!routine.Key || !routine.Value.MoveNext())
				{
					routines.Remove(routine);
				}
			}
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < System.Math.Round(seconds / STEP); i++)
			{
				Step();
			}
		}

		/// <summary>
		/// Ends every object, kept ones too, as a fresh start of the player.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in Object.scene.Where(g => g.transform.parent == null).ToArray())
			{
				go.End();
			}
			timers.Clear();
			routines.Clear();
			Time.time = 0;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			// The new size applies at once here; Unity switches resolution only when the current
			// frame ends.
			width = w;
			height = h;
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string loadedLevelName = string.Empty;

		/// <summary>
		/// Raised with the level's name once its objects are gone; the listener builds that level's scene.
		/// </summary>
		public static event System.Action<string> levelLoaded;

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void LoadLevel(string levelName)
		{
			Debug.Log("Application.LoadLevel: " + levelName);
			// The old objects end and the new level is built inside this call, while Unity
			// completes a level load at the next frame.
			foreach (GameObject go in Object.scene.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
			{
				go.End();
			}
			loadedLevelName = levelName;
			if (levelLoaded != null)
			{
				levelLoaded(levelName);
			}
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> prefs = new Dictionary<string, object>();

		private static T Get<T>(string key, T defaultValue)
		{
			object value;
			return prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static string GetString(string key) { return Get(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		/// <summary>
		/// Save does nothing and prefs live only in memory for the run, while Unity's PlayerPrefs
		/// are stored on the device.
		/// </summary>
		public static void Save() { }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// Reads the Resources folder beside the game: a .txt file is a view, any other file an image.
		/// </summary>
		public static Object Load(string path, System.Type type)
		{
			string dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (found.Length == 0)
			{
				return null;
			}
			Object o = found[0].EndsWith(".txt") ? LoadView(found[0], Path.GetFileName(path)) : new Texture2D { name = path };
			return type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// A line per object: its path under the root ("." for the root) and the components it carries.
		/// </summary>
		private static GameObject LoadView(string file, string rootName)
		{
			GameObject root = new GameObject(rootName, true);
			foreach (string line in File.ReadAllLines(file))
			{
				string[] words = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				GameObject go = root;
				foreach (string part in words[0].Split('/').Where(p => p != "."))
				{
					Transform child = go.transform.FindChild(part);
					if (child == null)
					{
						child = new GameObject(part, true).transform;
						child.parent = go.transform;
					}
					go = child.gameObject;
				}
				foreach (string typeName in words.Skip(1))
				{
					go.AddComponent(System.AppDomain.CurrentDomain.GetAssemblies()
						.Select(a => a.GetType(typeName) ?? a.GetType("UnityEngine." + typeName)).First(t => t != null));
				}
			}
			return root;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Texture texture;
	}

	public class GUIText : Behaviour
	{
		public int fontSize;
	}

	/// <summary>
	/// Plays while its object is active.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private void OnEnable()
		{
			Debug.Log("AudioSource: play " + gameObject.name);
		}

		private void OnDisable()
		{
			Debug.Log("AudioSource: stop " + gameObject.name);
		}
	}

	public class TouchScreenKeyboard
	{
		/// <summary>
		/// The keyboard on show, for the example and the tests to finish.
		/// </summary>
		public static TouchScreenKeyboard current;
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Debug.Log("TouchScreenKeyboard.Open: " + text);
			current = new TouchScreenKeyboard { text = text };
			return current;
		}

		/// <summary>
		/// The player types the text and presses done.
		/// </summary>
		public void Finish(string typed)
		{
			text = typed;
			done = true;
		}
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

		public override string ToString()
		{
			// Prints "(0, 0, 480, 320)", while Unity's Rect labels each field and shows two
			// decimals.
			return "(" + x + ", " + y + ", " + width + ", " + height + ")";
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
