// A stand-in for the Unity engine, which these machines lack: game time, input fed by the host,
// and the frame loop that calls the scripts. No solid collisions, rendering or sound.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Time {
		public const float deltaTime = 1f / 60;
		public static float time { get { return (float)(Engine.frameCount / 60.0); } }
	}

	/// <summary>Axes and buttons as the host holds them for the current frame.</summary>
	public static class Input {
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly HashSet<string> heldBefore = new HashSet<string>();

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		public static bool GetButton(string buttonName) {
			return held.Contains(buttonName);
		}

		/// <summary>True on the frame the button is first held.</summary>
		public static bool GetButtonDown(string buttonName) {
			return held.Contains(buttonName) && !heldBefore.Contains(buttonName);
		}

		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		public static void SetButton(string buttonName, bool down) {
			if (down) {
				held.Add(buttonName);
			} else {
				held.Remove(buttonName);
			}
		}

		/// <summary>Lets go of every axis and button.</summary>
		public static void Release() {
			axes.Clear();
			held.Clear();
		}

		internal static void EndFrame() {
			heldBefore.Clear();
			heldBefore.UnionWith(held);
		}
	}

	/// <summary>
	/// The host's side of the engine: the live scene and the frame loop at a fixed 1/60 s.
	/// </summary>
	public static class Engine {
		internal sealed class Pending {
			internal readonly MonoBehaviour target;
			internal readonly string methodName;
			internal readonly float due;

			internal Pending(MonoBehaviour target, string methodName, float due) {
				this.target = target;
				this.methodName = methodName;
				this.due = due;
			}
		}

		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
		private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		internal static long frameCount;

		/// <summary>Empties the scene and sets the time and input back to zero.</summary>
		public static void Reset() {
			scene.Clear();
			invokes.Clear();
			destroyed.Clear();
			touching.Clear();
			frameCount = 0;
			Input.Release();
			Input.EndFrame();
		}

		public static void Run(int frames) {
			for (int i = 0; i < frames; i++) {
				Frame();
			}
		}

		/// <summary>Prints what a player would see or hear, with the game time.</summary>
		public static void Log(string text) {
			System.Console.WriteLine(Time.time.ToString("0.00") + "s " + text);
		}

		private static void Frame() {
			List<MonoBehaviour> fresh;
			while ((fresh = Behaviours().Where(b => !b.started && b.enabled).ToList()).Count > 0) {
				foreach (MonoBehaviour behaviour in fresh) {
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			Physics();
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started && b.enabled)) {
				Call(behaviour, "Update");
			}
			foreach (Pending pending in invokes.Where(p => p.due < Time.time + Time.deltaTime / 2).ToList()) {
				invokes.Remove(pending);
				if (!destroyed.Contains(pending.target.gameObject)) {
					Call(pending.target, pending.methodName);
				}
			}
			scene.RemoveAll(IsDestroyed);
			invokes.RemoveAll(p => !scene.Contains(p.target.gameObject));
			destroyed.Clear();
			frameCount++;
			Input.EndFrame();
		}

		private static bool IsDestroyed(GameObject g) {
			for (Transform t = g.transform; t != null; t = t.parent) {
				if (destroyed.Contains(t.gameObject)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves each body that is not kinematic, then sends OnTriggerEnter2D to both objects of each
		/// pair of enabled colliders, one at least a trigger, that begins to overlap.
		/// </summary>
		private static void Physics() {
			GameObject[] objects = scene.ToArray();
			foreach (GameObject g in objects) {
				Rigidbody2D body = g.rigidbody2D;
				if (body == null) {
					continue;
				}
				if (!body.isKinematic) {
					body.velocity = (body.velocity + body.force * Time.deltaTime) * (1 / (1 + body.drag * Time.deltaTime));
					g.transform.position = g.transform.position + (Vector3)(body.velocity * Time.deltaTime);
				}
				body.force = Vector2.zero;
			}
			Collider2D[] colliders = objects.Select(g => g.collider2D).Where(c => c != null && c.enabled).ToArray();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && Overlap(a, b)) {
						now.Add((a, b));
					}
				}
			}
			foreach ((Collider2D a, Collider2D b) in now.Where(pair => !touching.Contains(pair)).ToList()) {
				SendTrigger(a.gameObject, b);
				SendTrigger(b.gameObject, a);
			}
			touching = now;
		}

		private static bool Overlap(Collider2D a, Collider2D b) {
			Vector3 d = a.transform.position - b.transform.position;
			return System.Math.Abs(d.x) * 2 < a.size.x + b.size.x && System.Math.Abs(d.y) * 2 < a.size.y + b.size.y;
		}

		private static void SendTrigger(GameObject target, Collider2D other) {
			foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray()) {
				Call(behaviour, "OnTriggerEnter2D", other);
			}
		}

		private static IEnumerable<MonoBehaviour> Behaviours() {
			return scene.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		/// <summary>Calls a script's method by name; what it throws is printed and the frame goes on.</summary>
		private static void Call(MonoBehaviour behaviour, string methodName, params object[] arguments) {
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return;
			}
			try {
				method.Invoke(behaviour, arguments);
			} catch (TargetInvocationException e) {
				Log(behaviour.GetType().Name + "." + methodName + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}
	}
}
