// Stand-in for the Unity engine, not the engine itself: math, time, input, camera, physics, resources, settings and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return MathF.Sqrt(Dot(this, this)); } }
		/// <summary>
		/// A vector of zero length gives NaN components here, since it divides by a zero magnitude;
		/// Unity instead gives Vector3.zero for a vector too short to normalize.
		/// </summary>
		public Vector3 normalized { get { return this * (1 / magnitude); } }

		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Degrees, applied about z, then x, then y, as the engine does.
		public static Quaternion Euler (float x, float y, float z) { return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z); }

		static Quaternion Axis (float ax, float ay, float az, float degrees) {
			float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
			return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
		}

		public Vector3 eulerAngles {
			get {
				return new Vector3(Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
					Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
					Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}

		static float Degrees (float radians) {
			float degrees = radians * Mathf.Rad2Deg % 360;
			return degrees < 0 ? degrees + 360 : degrees;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z), t = Cross(u, v) * 2;
			return v + t * q.w + Cross(u, t);
		}

		static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
	}

	public static class Mathf {
		public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;

		public static float Lerp (float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
		// Takes the short way round.
		public static float LerpAngle (float a, float b, float t) { return a + DeltaAngle(a, b) * Math.Clamp(t, 0f, 1f); }
		public static float DeltaAngle (float current, float target) { return ((target - current) % 360 + 540) % 360 - 180; }
	}

	public static class Random {
		static System.Random random = new System.Random();
		// max is excluded.
		public static int Range (int min, int max) { return random.Next(min, max); }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Input {
		internal static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		internal static List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return touches.Count; } }
		public static bool GetButtonDown (string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp (string buttonName) { return up.Contains(buttonName); }
		public static Touch GetTouch (int index) { return touches[index]; }

		internal static void Clear () {
			down.Clear();
			up.Clear();
			touches.Clear();
		}
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public static class Screen {
		/// <summary>
		/// The screen is a fixed 1280 by 720 in this stub, while Unity reports the real size of the
		/// window or device.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;

		public static Camera main {
			get {
				GameObject tagged = GameObject.FindWithTag("MainCamera");
				return tagged ? tagged.GetComponent<Camera>() : null;
			}
		}

		// A pinhole camera: the ray from the camera through that pixel.
		public Ray ScreenPointToRay (Vector3 pos) {
			float scale = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) / (Screen.height / 2f);
			return new Ray(transform.position, transform.rotation * new Vector3((pos.x - Screen.width / 2f) * scale, (pos.y - Screen.height / 2f) * scale, 1));
		}

		public Vector3 ScreenToViewportPoint (Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit {
		public Collider collider;
	}

	// A sphere of radius round its object.
	public class Collider : Component {
		public float radius = 1;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public static class Physics {
		// The nearest active collider that the ray enters.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>()) {
				Vector3 toCenter = collider.transform.position - ray.origin;
				float along = Vector3.Dot(toCenter, ray.direction), miss = collider.radius * collider.radius - (Vector3.Dot(toCenter, toCenter) - along * along);
				float entry = miss >= 0 ? along - MathF.Sqrt(miss) : float.MaxValue;
				if (along > 0 && entry < nearest) {
					nearest = entry;
					hitInfo.collider = collider;
				}
			}
			return hitInfo.collider is not null;
		}
	}

	public static class Resources {
		public static Object Load (string path) { return Host.assets.TryGetValue(path, out Object asset) ? asset : null; }
	}

	// Kept in memory; a missing key reads 0, 0 or "".
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T> (string key, T missing) { return prefs.TryGetValue(key, out object value) && value is T found ? found : missing; }
		public static int GetInt (string key) { return Get(key, 0); }
		public static float GetFloat (string key) { return Get(key, 0f); }
		public static string GetString (string key) { return Get(key, ""); }
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static void SetFloat (string key, float value) { prefs[key] = value; }
		public static void SetString (string key, string value) { prefs[key] = value; }
		public static bool HasKey (string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll () { prefs.Clear(); }
	}

	public static class Application {
		public static int targetFrameRate;
		public static int loadedLevel { get; internal set; }

		/// <summary>
		/// Only sets Host.quit for the tests to read and goes on running, whereas Unity closes the
		/// player.
		/// </summary>
		public static void Quit () { Host.quit = true; }
		/// <summary>
		/// Only stores the address in Host.url; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL (string url) { Host.url = url; }
		public static void LoadLevel (string name) { Host.Load(name); }
		public static void LoadLevel (int index) { Host.Load(index); }
	}

	public static class QualitySettings {
		public static void SetQualityLevel (int index) { Host.quality = index; }
	}

	public static class Debug {
		/// <summary>
		/// Writes to the process's standard error, not to Unity's console and log.
		/// </summary>
		public static void Log (object message) { Console.Error.WriteLine(message); }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// An empty class here: Unity's AsyncOperation carries isDone, progress and related members.
	/// </summary>
	public class AsyncOperation { }

	public class HeaderAttribute : Attribute {
		/// <summary>
		/// The header text is dropped, where Unity keeps it in the attribute's header field.
		/// </summary>
		public HeaderAttribute (string header) { }
	}

	public class RangeAttribute : Attribute {
		/// <summary>
		/// The limits are dropped, where Unity keeps them in the attribute's min and max fields.
		/// </summary>
		public RangeAttribute (float min, float max) { }
	}

	public class SerializeField : Attribute { }
}
