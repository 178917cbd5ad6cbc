// Stand-in for the Unity engine, not the engine itself: objects, components, scenes and the frames that the host plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		// False for null and for a destroyed object, as `if (!obj)` reads it.
		public static implicit operator bool (Object obj) { return obj is not null && !obj.destroyed; }

		// Clones a GameObject: its tag and each component field by field, bound to the clone, which
		// joins the scene and wakes at once.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// The cast throws for anything but a GameObject, while Unity's Instantiate also clones
			// a component along with its object.
			GameObject source = (GameObject)original, clone = new GameObject(source.name + "(Clone)") { tag = source.tag, active = source.active };
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (Component component in source.components.Skip(1))
				clone.Add((Component)component.MemberwiseClone());
			Host.Wake(clone.components);
			return clone;
		}

		/// <summary>
		/// Destroys at once and only a GameObject: a component passed here is ignored. Unity
		/// removes that component, and it holds back destruction until the end of the frame.
		/// </summary>
		public static void Destroy (Object obj) {
			if (obj is GameObject gameObject) {
				Host.scene.Remove(gameObject);
				gameObject.destroyed = true;
				foreach (Component component in gameObject.components)
					component.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad (Object target) { ((GameObject)target).kept = true; }

		public static T[] FindObjectsOfType<T> () where T : Object {
			return Host.scene.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, kept;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.scene.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public void SetActive (bool value) { active = value; }

		public Component AddComponent (Type componentType) {
			Component component = (Component)Activator.CreateInstance(componentType);
			Add(component);
			return component;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		internal void Add (Component component) {
			component.gameObject = this;
			component.awake = component.started = false;
			components.Add(component);
		}

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
		// There is no hierarchy here: an object's children are none but itself.
		public T[] GetComponentsInChildren<T> () { return components.OfType<T>().ToArray(); }

		public static GameObject Find (string name) { return Host.scene.FirstOrDefault(g => g.active && g.name == name); }
		public static GameObject FindWithTag (string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Host.scene.Where(g => g.active && g.tag == tag).ToArray(); }
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awake, started;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		// Runs the named IEnumerator method until its first yield; the host resumes it when its wait is over.
		public void StartCoroutine (string methodName) { Host.Resume(this, (IEnumerator)Host.Call(this, methodName)); }
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// About the object's own axes.
		public void Rotate (Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }
		public void Rotate (float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public void LookAt (Transform target) { LookAt(target.position); }
		public void LookAt (Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	/// <summary>
	/// The engine's part that the example and the tests play: scenes, assets, frames and the player's hands.
	/// </summary>
	public static class Host {
		internal static List<GameObject> scene = new List<GameObject>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static List<(MonoBehaviour owner, IEnumerator routine, double due)> routines = new List<(MonoBehaviour, IEnumerator, double)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static double clock;

		// What the game asked of the device: Application.Quit, Application.OpenURL, QualitySettings.SetQualityLevel.
		public static bool quit;
		public static string url;
		public static int quality;

		public static void Reset () {
			scene.Clear();
			assets.Clear();
			scenes.Clear();
			routines.Clear();
			Input.Clear();
			clock = 0;
			Time.timeScale = 1;
			quit = false;
			url = null;
			quality = 0;
		}

		// Scenes are registered in build order; build creates the scene's objects.
		public static void AddScene (string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		// The prefab leaves the scene and Resources.Load finds it under path.
		public static void Asset (string path, GameObject prefab) {
			scene.Remove(prefab);
			assets[path] = prefab;
		}

		internal static void Load (string name) { Load(scenes.FindIndex(s => s.Key == name)); }
		internal static void Load (int index) {
			foreach (GameObject gameObject in scene.Where(g => !g.kept).ToArray())
				Object.Destroy(gameObject);
			// The old scene is gone and the new one is built and awake before Load returns. Unity
			// finishes a scene load in a later frame.
			Application.loadedLevel = index;
			scenes[index].Value();
			Wake(scene.SelectMany(g => g.components));
		}

		public static void Press (string button, bool down, Vector3 mousePosition) {
			Input.mousePosition = mousePosition;
			(down ? Input.down : Input.up).Add(button);
		}
		public static void Drag (Vector2 deltaPosition) { Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = deltaPosition }); }

		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			clock += Time.deltaTime;
			Wake(scene.SelectMany(g => g.components));
			foreach (MonoBehaviour behaviour in Running())
				if (!behaviour.started) {
					behaviour.started = true;
					// A Start that returns IEnumerator runs as a coroutine.
					if (Call(behaviour, "Start") is IEnumerator routine)
						Resume(behaviour, routine);
				}
			Each("Update");
			// Bodies only move by their velocity after Update, with no gravity, forces or
			// collisions. Unity steps its physics in fixed steps before Update.
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				body.transform.position += body.velocity * Time.deltaTime;
			foreach (var r in routines.ToArray())
				if (r.due <= clock + 1e-5) {
					routines.Remove(r);
					if (r.owner)
						Resume(r.owner, r.routine);
				}
			Each("LateUpdate");
			Input.Clear();
		}

		static IEnumerable<MonoBehaviour> Running () {
			return scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => b && b.enabled && b.gameObject.active);
		}

		static void Each (string method) {
			foreach (MonoBehaviour behaviour in Running())
				if (behaviour.started)
					Call(behaviour, method);
		}

		// Awake runs once, in creation order, even on a disabled behaviour.
		internal static void Wake (IEnumerable<Component> components) {
			foreach (Component component in components.ToArray())
				if (!component.awake) {
					component.awake = true;
					Call(component, "Awake");
				}
		}

		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext())
				routines.Add((owner, routine, clock + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		internal static object Call (Component component, string method) {
			var key = (component.GetType(), method);
			if (!methods.TryGetValue(key, out MethodInfo info))
				methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				return info?.Invoke(component, null);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
