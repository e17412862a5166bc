// Stand-in for the Unity engine: not the engine, only the members the game's scripts call, plus
// Engine, through which a host builds the levels and steps the frames. Sound, sky, screen and
// resource calls only keep their values; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's side: the objects of the loaded level and the frame loop.
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		internal static int nextLevel = -1;
		internal static List<GameObject> doomed = new List<GameObject>();
		static System.Action<int> loader;
		static float time;
		static List<(IEnumerator routine, float due)> routines = new List<(IEnumerator, float)>();
		static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static HashSet<(Collider, Collider)> meetings = new HashSet<(Collider, Collider)>();

		// A fresh engine: empty preferences, the same random draws, and level 0 built by levelLoader.
		public static void Start(System.Action<int> levelLoader)
		{
			loader = levelLoader;
			PlayerPrefs.values.Clear();
			Random.generator = new System.Random(0);
			Input.acceleration = Vector3.zero;
			Time.timeScale = 1;
			AudioListener.pause = false;
			time = 0;
			Load(0);
		}

		static void Load(int level)
		{
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			meetings.Clear();
			nextLevel = -1;
			Application.loadedLevel = level;
			loader(level);
			foreach (MonoBehaviour behaviour in Behaviours())
				Send(behaviour, "Awake");
		}

		public static void Step()
		{
			// Start runs at the head of the next Step. Unlike Unity, AddComponent in this stub
			// never sends Awake, so only behaviours present when Load builds a level, or copied by
			// Instantiate, get one.
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			// FixedUpdate runs exactly once a frame while timeScale is above zero, and deltaTime
			// stays at 0.02 scaled. Unity instead runs FixedUpdate on its own clock, zero or more
			// times a frame, and measures real frame time.
			if (Time.timeScale > 0)
				foreach (MonoBehaviour behaviour in Behaviours())
					Send(behaviour, "FixedUpdate");
			foreach (MonoBehaviour behaviour in Behaviours())
				Send(behaviour, "Update");
			time += Time.deltaTime;

			// Pending coroutines and invokes keep running after their object is destroyed, until
			// the next level load. Unity stops them along with their object.
			foreach (var due in routines.Where(r => r.due <= time).ToList())
			{
				routines.Remove(due);
				Run(due.routine);
			}
			foreach (var due in invokes.Where(i => i.due <= time).ToList())
			{
				invokes.Remove(due);
				Send(due.owner, due.method);
			}
			Collide();

			objects.RemoveAll(o => doomed.Any(d => o.transform.IsChildOf(d.transform)));
			doomed.Clear();
			if (nextLevel >= 0)
				Load(nextLevel);
		}

		// Two colliders whose boxes come to overlap meet once, until they part again.
		static void Collide()
		{
			List<Collider> colliders = Active().SelectMany(o => o.components).OfType<Collider>().ToList();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Vector3 gap = a.transform.position - b.transform.position;
					// Boxes are axis-aligned and ignore rotation, messages need no Rigidbody, and
					// parting sends nothing. Unity needs a Rigidbody on one side for these
					// messages and also sends Exit messages.
					bool touching = Mathf.Abs(gap.x) * 2 < a.size.x + b.size.x && Mathf.Abs(gap.y) * 2 < a.size.y + b.size.y && Mathf.Abs(gap.z) * 2 < a.size.z + b.size.z;
					if (!touching)
						meetings.Remove((a, b));
					else if (!meetings.Add((a, b)))
						continue;
					else if (a.isTrigger || b.isTrigger)
					{
						Send(a.gameObject, "OnTriggerEnter", b);
						Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
						Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
		}

		internal static IEnumerable<GameObject> Active()
		{
			// Only activeSelf is checked, so children of an inactive parent stay in play, unlike
			// Unity's activeInHierarchy.
			return objects.Where(o => o.activeSelf);
		}

		static List<MonoBehaviour> Behaviours()
		{
			return Active().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
		}

		internal static void Send(GameObject target, string method, params object[] arguments)
		{
			foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
				Send(behaviour, method, arguments);
		}

		internal static void Send(MonoBehaviour target, string method, params object[] arguments)
		{
			MethodInfo found = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (found != null)
				found.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}

		// Runs a coroutine up to its next yield; a WaitForSeconds holds it that long in scaled time.
		internal static void Run(IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add((owner, method, time + delay));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == owner && i.method == method);
		}
	}

	public class Object
	{
		public static void Destroy(Object obj)
		{
			// Any Object other than a GameObject fails this cast. In Unity, Destroy also removes a
			// single component.
			Engine.doomed.Add((GameObject)obj);
		}

		// Copies the original's object with its components into the level, as a root at position.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
		{
			GameObject source = original.gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			// Only the object's own components are copied, not its children. Unity clones the
			// whole hierarchy.
			foreach (Component component in source.components.Skip(1))
			{
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.transform.position = position;
			copy.transform.localRotation = rotation;
			Engine.Send(copy, "Awake");
			return (T)copy.components[source.components.IndexOf(original)];
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Engine.Active().SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		public string name;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		// A new object joins the loaded level.
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public static GameObject Find(string name)
		{
			return Engine.Active().FirstOrDefault(o => o.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.Active().FirstOrDefault(o => o.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Active().Where(o => o.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return Engine.Active().Where(o => o.transform.IsChildOf(transform)).SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Run(routine);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.IsInvoking(this, methodName);
		}
	}

	// Position and rotation follow the parent's; there is no scale.
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Only the world position is kept on reparenting, and localRotation is left as it
				// was. Unity keeps the world rotation as well.
				Vector3 world = position;
				parentTransform = value;
				position = world;
			}
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void Rotate(Vector3 eulers)
		{
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		internal bool IsChildOf(Transform other)
		{
			return this == other || (parent != null && parent.IsChildOf(other));
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0, 0, 0); }
		}

		public float magnitude
		{
			get { return (float)System.Math.Sqrt(x * x + y * y + z * z); }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}

	// A unit quaternion with x, y, z, w as the engine keeps them.
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0, 0, 0, 1); }
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z, a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 axis = new Vector3(q.x, q.y, q.z);
			Vector3 twice = Vector3.Cross(axis, v) * 2;
			return v + twice * q.w + Vector3.Cross(axis, twice);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		// Turns about z, then x, then y, as the engine does.
		public static Quaternion Euler(Vector3 euler)
		{
			return Turn(0, 1, 0, euler.y) * Turn(1, 0, 0, euler.x) * Turn(0, 0, 1, euler.z);
		}

		static Quaternion Turn(float x, float y, float z, float degrees)
		{
			double half = degrees * System.Math.PI / 360;
			float sin = (float)System.Math.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, (float)System.Math.Cos(half));
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f)
		{
			return System.Math.Abs(f);
		}

		public static float Min(float a, float b)
		{
			return System.Math.Min(a, b);
		}

		public static float Max(float a, float b)
		{
			return System.Math.Max(a, b);
		}

		public static float Clamp(float value, float min, float max)
		{
			return System.Math.Clamp(value, min, max);
		}
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(0);

		public static float value
		{
			get { return (float)generator.NextDouble(); }
		}

		// The max is left out.
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	public static class Time
	{
		public static float timeScale = 1;

		// One fixed step of 0.02 seconds a frame, in scaled time.
		public static float deltaTime
		{
			get { return 0.02f * timeScale; }
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// Ints and strings in memory, with the engine's defaults.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}
	}

	public static class Application
	{
		public static int loadedLevel;

		// The level is changed at the end of the frame.
		public static void LoadLevel(int index)
		{
			Engine.nextLevel = index;
		}
	}

	public enum KeyCode
	{
		Escape,
		Space,
		UpArrow,
		LeftArrow,
		RightArrow
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Set by the host for each frame.
	public static class Input
	{
		public static HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static HashSet<KeyCode> up = new HashSet<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}
	}

	public class Camera : Component
	{
		public static Camera main
		{
			get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
		}
	}

	public struct RaycastHit
	{
	}

	// A box of size about the object's position.
	public class Collider : Component
	{
		public Vector3 size;
		public bool isTrigger;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class Rigidbody : Component
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class Material : Object
	{
	}

	public class Skybox : Component
	{
		public Material material;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	public struct Color
	{
		public static readonly Color yellow = new Color();
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.Error.WriteLine(message);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}

	public static class Resources
	{
		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class HideInInspector : System.Attribute
	{
	}
}
