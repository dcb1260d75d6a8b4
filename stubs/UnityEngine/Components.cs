// A stand-in for the Unity engine, which these machines lack: the built-in components that src/
// uses. Sound and animation are printed as lines with the game time; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool isKinematic;
		/// <summary>Linear drag, set by the scene.</summary>
		public float drag;
		internal Vector2 force;

		public void AddForce(Vector2 force) {
			this.force += force;
		}
	}

	/// <summary>A box the size of size, centred on the object.</summary>
	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);
	}

	public class SpriteRenderer : Behaviour {
		public Color color;
	}

	public class Animator : Behaviour {
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) {
			bool old;
			bools.TryGetValue(name, out old);
			bools[name] = value;
			if (old != value) {
				Engine.Log(gameObject.name + " animation " + name + " " + (value ? "on" : "off"));
			}
		}
	}

	public class AudioSource : Behaviour {
		public void PlayOneShot(AudioClip clip) {
			Engine.Log(gameObject.name + " plays " + clip.name);
		}
	}

	public class AudioClip : Object {
	}
}
