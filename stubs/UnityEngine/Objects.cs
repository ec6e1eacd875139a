// Stand-in for the Unity engine (UnityEngine): the scene's objects, their components and transforms,
// copying with Instantiate and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Instantiating a component throws an InvalidCastException in this stub. Unity instead copies
	/// the component's whole GameObject and returns the copied component.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		internal virtual bool alive => true;

		/// <summary>
		/// A destroyed object equals null, as in Unity.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || !a.alive, bNull = (object)b == null || !b.alive;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) { Host.destroyQueue.Add((GameObject)obj); }

		public static Object Instantiate(Object original)
		{
			Transform t = ((GameObject)original).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		/// <summary>
		/// Copies the hierarchy into the scene, components with their field values; references into
		/// the copied hierarchy point at the copies. Awake runs at once.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy((GameObject)original, copies);
			copy.name = original.name + "(Clone)";
			Func<object, object> map = v => v is Object o && copies.ContainsKey(o) ? copies[o] : v;
			foreach (Object o in copies.Values)
				for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(o);
						if (value is Object[] array)
						{
							Object[] mapped = (Object[])array.Clone();
							for (int i = 0; i < mapped.Length; i++)
								mapped[i] = (Object)map(mapped[i]);
							value = mapped;
						}
						f.SetValue(o, map(value));
					}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Send(copies.Values.OfType<GameObject>().ToList(), "Awake", Host.FirstAwake);
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
		{
			GameObject go = (GameObject)original.MemberwiseClone();
			go.components = new List<Component>();
			copies[original] = go;
			Host.objects.Add(go);
			foreach (Component c in original.components)
			{
				Component copy = (Component)c.MemberwiseClone();
				copy.Copied();
				copies[c] = go.Add(copy);
			}
			go.transform = (Transform)copies[original.transform];
			foreach (Transform child in original.transform)
				Copy(child.gameObject, copies).transform.Attach(go.transform);
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		public string tag = "Untagged";

		/// <summary>
		/// A RectTransform among the types makes this a UI object.
		/// </summary>
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Host.objects.Add(this);
			transform = (Transform)Add(Array.IndexOf(types, typeof(RectTransform)) < 0 ? new Transform() : new RectTransform());
			foreach (Type t in types)
				if (t != typeof(RectTransform))
					Add((Component)Activator.CreateInstance(t));
		}

		public Transform transform { get; internal set; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Renderer renderer => GetComponent<Renderer>();
		internal override bool alive => !destroyed;

		/// <summary>
		/// This stub only sets the flag. Unity also calls OnEnable or OnDisable on the object's
		/// scripts.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		internal Component Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		/// <summary>
		/// This stub matches the whole name only. In Unity, a name containing '/' is read as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.Find(go => go.name == name && go.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>
		/// Calls the named method, private or public, of each script on this object.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				Host.Call(b, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal override bool alive => !gameObject.destroyed;

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

		/// <summary>
		/// Called on a copy made by Instantiate, so per-object state is not shared with the original.
		/// </summary>
		internal virtual void Copied() { }
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		internal override void Copied() { awoken = started = false; }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Matrix4x4 localToWorld =>
			(parent == null ? Matrix4x4.identity : parent.localToWorld) * Matrix4x4.TRS(localPosition, localRotation, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.localToWorld.MultiplyPoint3x4(localPosition);
			set => localPosition = parent == null ? value : parent.localToWorld.inverse.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent { get => parentTransform; set => SetParent(value); }

		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Attach(p);
			position = pos;
			rotation = rot;
		}

		internal void Attach(Transform p)
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null)
				p.children.Add(this);
		}

		/// <summary>
		/// Both forms rotate in local space.
		/// </summary>
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		/// <summary>
		/// This stub searches only direct children by name. Unity's Transform.Find also follows a
		/// '/'-separated path down the hierarchy.
		/// </summary>
		public Transform Find(string name) => children.Find(c => c.name == name);
		public Transform FindChild(string name) => Find(name);
		public Transform GetChild(int index) => children[index];
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal override void Copied()
		{
			parentTransform = null;
			children = new List<Transform>();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
