// A stand-in for the Unity engine, which these machines lack: the scene's objects and components,
// with just the members that src/ and the host call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		/// <summary>Copies a prefab GameObject, with its components' field values, into the scene.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject prefab = (GameObject)original;
			GameObject copy = new GameObject(prefab.name + "(Clone)");
			copy.tag = prefab.tag;
			copy.layer = prefab.layer;
			// Only the prefab's own components are copied, each field shallowly. Objects parented
			// under the prefab are not cloned, unlike Unity, which copies the whole hierarchy.
			foreach (Component source in prefab.components) {
				Component target = source is Transform ? copy.transform : copy.AddComponent(source.GetType());
				for (System.Type type = source.GetType(); type != typeof(Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						field.SetValue(target, field.GetValue(source));
					}
				}
			}
			copy.transform.parent = null;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>Removes the object and its children at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			// Only a GameObject is accepted: passing a component throws an InvalidCastException
			// here, whereas Unity removes just that component.
			Engine.destroyed.Add((GameObject)obj);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name) : this(name, true) {
		}

		private GameObject(string name, bool inScene) {
			this.name = name;
			transform = AddComponent<Transform>();
			if (inScene) {
				Engine.scene.Add(this);
			}
		}

		/// <summary>For the host: an object kept out of the scene, to be instantiated.</summary>
		public static GameObject Prefab(string name) {
			return new GameObject(name, false);
		}

		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(System.Type type) {
			Component component = (Component)System.Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name) {
			return Engine.scene.FirstOrDefault(g => g.name == name);
		}

		public static GameObject FindWithTag(string tag) {
			return Engine.scene.FirstOrDefault(g => g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.scene.Where(g => g.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>Calls the named method of this behaviour after a delay in game time.</summary>
		public void Invoke(string methodName, float time) {
			Engine.invokes.Add(new Engine.Pending(this, methodName, Time.time + time));
		}
	}

	public class Transform : Component {
		private Vector3 localPosition;
		private Transform parentTransform;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			// The parent's rotation and scale are ignored, so world position is the parent's
			// position plus the local offset; Unity applies the parent's rotation and scale too.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				parentTransform = value;
				position = world;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public Transform FindChild(string name) {
			GameObject child = Engine.scene.FirstOrDefault(g => g.transform.parent == this && g.name == name);
			return child == null ? null : child.transform;
		}
	}
}
