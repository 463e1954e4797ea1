// Stand-in for the Unity 4 engine (UnityEngine), not Unity itself: only the members that the scripts call,
// plus a frame loop, input, 2D physics and level loading for a host program to drive (see Engine).
// No graphics and no audio: what the game shows and plays is printed as one plain line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		/// <summary>
		/// A zero vector gives NaN parts here, while Unity sets a vector too small to normalize to
		/// zero.
		/// </summary>
		public void Normalize() { float m = (float) Math.Sqrt(x * x + y * y + z * z); x /= m; y /= m; z /= m; }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Max(0, Mathf.Min(1, t)); return a * (1 - t) + b * t; }
	}

	public struct Quaternion { }

	public static class Mathf {
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static float Range(float min, float max) { return min + (float) random.NextDouble() * (max - min); }
	}

	public static class Time {
		public static float time;
		/// <summary>
		/// This stays fixed at 1/60 s, while Unity measures deltaTime each frame.
		/// </summary>
		public static float deltaTime = 1f / 60;
	}

	public enum KeyCode { Escape }

	// The host sets mouse (held or not), mousePosition and key (pressed in this frame) before a frame.
	public static class Input {
		public static bool mouse;
		public static Vector3 mousePosition;
		public static KeyCode? key;
		static bool wasHeld;
		/// <summary>
		/// The button number is ignored: every button reads the one mouse flag, unlike Unity, which
		/// tells buttons apart.
		/// </summary>
		public static bool GetMouseButton(int button) { return mouse; }
		public static bool GetMouseButtonDown(int button) { return mouse && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return !mouse && wasHeld; }
		public static bool GetKeyDown(KeyCode code) { return key == code; }
		internal static void roll() { wasHeld = mouse; key = null; }
	}

	public static class Application {
		public static int targetFrameRate;
		public static int loadedLevel;
		internal static int nextLevel = -1;
		public static void LoadLevel(int level) { Engine.show("level: " + level); nextLevel = level; }
		public static void Quit() { Engine.show("quit"); Engine.quit = true; }
		public static void OpenURL(string url) { Engine.show("open: " + url); }
	}

	// Keeps its values in a small file, so that they survive a restart of the program.
	public static class PlayerPrefs {
		public static string file = "PlayerPrefs.txt";
		static Dictionary<string, int> read() {
			var values = new Dictionary<string, int>();
			if (File.Exists(file)) {
				foreach (var line in File.ReadAllLines(file)) {
					var pair = line.Split('=');
					values[pair[0]] = int.Parse(pair[1]);
				}
			}
			return values;
		}
		public static bool HasKey(string key) { return read().ContainsKey(key); }
		public static int GetInt(string key) { int value; read().TryGetValue(key, out value); return value; }
		public static void SetInt(string key, int value) {
			var values = read();
			values[key] = value;
			File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	public class Object {
		public string name;
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var copy = ((GameObject) original).copy();
			copy.transform.localPosition = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	// A new GameObject joins the loaded level, as in Unity.
	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf = true;
		public List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			Engine.scene.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component, new() { return (T) add(new T()); }

		Component add(Component component) {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public void SetActive(bool value) {
			activeSelf = value;
			Engine.show(name + ": " + (value ? "shown" : "hidden"));
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public T GetComponent<T>() where T : Component { return (T) GetComponent(typeof(T)); }

		// Copies this object with its children, names, tags and its components' own field values.
		internal GameObject copy() {
			var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			foreach (var component in components.Skip(1)) {
				var type = component.GetType();
				var twin = (Component) Activator.CreateInstance(type);
				for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
					foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						field.SetValue(twin, field.GetValue(component));
					}
				}
				copy.add(twin);
			}
			foreach (var child in transform.children) {
				child.gameObject.copy().transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody2D rigidbody2D { get { return gameObject.GetComponent<Rigidbody2D>(); } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return gameObject.components.OfType<T>().ToArray(); }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// This runs the first step at once, then one more step each frame whatever was yielded.
		/// Unity waits as the yielded value asks, such as for WaitForSeconds.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) {
				Engine.routines.Add(routine);
			}
		}

		internal void send(string method, params object[] args) {
			var found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (found != null) {
				found.Invoke(this, args);
			}
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation;
		public List<Transform> children = new List<Transform>();
		Transform up;

		// Set once by a level builder, on an object that stands at the top of the level.
		public Transform parent {
			get { return up; }
			// A null parent throws here, while Unity takes null as moving the object to the top
			// level.
			set { Engine.scene.Remove(gameObject); up = value; value.children.Add(this); }
		}

		public Vector3 position { get { return up == null ? localPosition : up.position + localPosition; } }
		public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
		public void Translate(Vector3 translation) { localPosition = localPosition + translation; }
	}

	public class Camera : Component {
		/// <summary>
		/// This gives the first active camera found, whatever its tag, while Unity's Camera.main
		/// looks for the MainCamera tag.
		/// </summary>
		public static Camera main { get { return Engine.objects().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
		/// <summary>
		/// This adds the camera position with no projection or pixel scale, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 point) { return point + transform.position; }
	}

	public class Collider2D : Component { }

	public class BoxCollider2D : Collider2D {
		public Vector2 size;
		internal float top { get { return transform.position.y + size.y / 2; } }
		internal bool spans(float x, float width) { return Math.Abs(transform.position.x - x) <= (size.x + width) / 2; }
	}

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public static class Physics2D {
		/// <summary>
		/// The direction is ignored and only colliders containing the origin are hit, while Unity
		/// casts along the direction without limit.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) {
			return Engine.colliders().Where(c => c.spans(origin.x, 0) && Math.Abs(c.transform.position.y - origin.y) <= c.size.y / 2)
				.Select(c => new RaycastHit2D { collider = c }).ToArray();
		}
	}

	public class Collision2D {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
	}

	public enum ForceMode2D { Force }

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float mass = 1;
		public float gravityScale = 1;
		BoxCollider2D restsOn;

		public void AddForce(Vector2 force, ForceMode2D mode) {
			velocity.x += force.x / mass * Time.deltaTime;
			velocity.y += force.y / mass * Time.deltaTime;
		}

		// Falls, moves, and comes to rest on the highest collider that its bottom crossed on the way down.
		internal void step() {
			var box = gameObject.GetComponent<BoxCollider2D>();
			velocity.y -= 9.81f * gravityScale * Time.deltaTime;
			float bottom = box.top - box.size.y;
			transform.localPosition = transform.localPosition + (Vector3) velocity * Time.deltaTime;
			float newBottom = box.top - box.size.y;
			var met = Engine.colliders().Where(c => c != box && c.top <= bottom + 0.01f && c.top >= newBottom && c.spans(transform.position.x, box.size.x))
				.OrderByDescending(c => c.top).FirstOrDefault();
			if (met != null) {
				transform.localPosition.y += met.top - newBottom;
				velocity = Vector2.zero;
				if (met != restsOn) {
					foreach (var script in gameObject.components.OfType<MonoBehaviour>()) {
						script.send("OnCollisionEnter2D", new Collision2D { gameObject = met.gameObject });
					}
				}
			}
			restsOn = met;
		}
	}

	public class AudioSource : Component {
		public string clip;
		public void Play() { Engine.show("sound: " + clip); }
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Component {
		Sprite shown;
		public Sprite sprite {
			get { return shown; }
			set { shown = value; Engine.show(gameObject.name + ": " + value.name); }
		}
	}

	public class TextMesh : Component {
		string shown;
		public string text {
			get { return shown; }
			set { shown = value; Engine.show(gameObject.name + ": " + value); }
		}
	}

	// What the Unity player does for the scripts: the loaded level, the frame loop and the level builders.
	public static class Engine {
		public static List<GameObject> scene = new List<GameObject>();
		public static Action[] levels;
		public static bool quit;
		internal static List<IEnumerator> routines = new List<IEnumerator>();

		public static void show(string line) { Console.WriteLine(line); }

		static IEnumerable<GameObject> tree(GameObject o) { return new[] { o }.Concat(o.transform.children.SelectMany(c => tree(c.gameObject))); }
		public static IEnumerable<GameObject> objects() { return scene.ToList().SelectMany(tree).Where(o => o.activeInHierarchy); }
		internal static IEnumerable<BoxCollider2D> colliders() { return objects().SelectMany(o => o.components.OfType<BoxCollider2D>()); }

		// One frame of 1/60 s: physics, Start and Update, coroutines, then a level load that was asked for.
		public static void Frame() {
			Time.time += Time.deltaTime;
			foreach (var body in objects().SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList()) {
				body.step();
			}
			var scripts = objects().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (var script in scripts) {
				if (!script.started) {
					script.started = true;
					script.send("Start");
				}
				script.send("Update");
			}
			foreach (var routine in routines.ToList()) {
				if (!routine.MoveNext()) {
					routines.Remove(routine);
				}
			}
			Input.roll();
			if (Application.nextLevel >= 0) {
				scene.Clear();
				routines.Clear();
				Application.loadedLevel = Application.nextLevel;
				Application.nextLevel = -1;
				levels[Application.loadedLevel]();
			}
		}
	}
}
