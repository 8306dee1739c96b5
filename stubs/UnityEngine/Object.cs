// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only what the game's scripts and the host call. Not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Destroy acts at once and only on GameObjects, unlike Unity, which waits for the end of the
	/// frame and also removes components.
	/// </summary>
	public class Object
	{
		internal bool m_Destroyed;

		public virtual string name { get; set; }

		private static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static Object Instantiate(Object original)
		{
			// Any Object but a GameObject fails this cast, unlike Unity, which also clones
			// components and assets.
			GameObject go = (GameObject)original;
			return Instantiate(original, go.transform.position, go.transform.rotation);
		}

		// The copy is active: the host keeps its prefabs inactive, out of the scene's play.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject)original;
			GameObject copy = Clone(source, position - source.transform.position);
			copy.name = source.name + "(Clone)";
			copy.transform.rotation = rotation;
			copy.SetActiveRecursively(true);
			return copy;
		}

		private static GameObject Clone(GameObject source, Vector3 offset)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_Active = source.m_Active;
			copy.transform.position = source.transform.position + offset;
			copy.transform.rotation = source.transform.rotation;
			copy.transform.forward = source.transform.forward;
			for (int i = 1; i < source.m_Components.Count; i++)
			{
				// The copy is shallow, so its fields still point at the source's objects, where
				// Unity remaps references inside the cloned hierarchy.
				Component component = (Component)source.m_Components[i].MemberwiseClone();
				component.m_GameObject = copy;
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					// Awake and Start wait for the next frame's loop, whereas Unity runs Awake of
					// an active clone inside Instantiate.
					behaviour.m_Awoken = behaviour.m_Started = false;
				}
				copy.m_Components.Add(component);
			}
			foreach (Transform child in source.transform.m_Children)
			{
				Clone(child.gameObject, offset).transform.parent = copy.transform;
			}
			return copy;
		}

		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (IsNull(go))
			{
				return;
			}
			go.transform.parent = null;
			DestroyTree(go);
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component component in go.m_Components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.m_Awoken)
				{
					PlayerLoop.Call(behaviour, "OnDestroy");
				}
				component.m_Destroyed = true;
			}
			go.m_Destroyed = true;
			GameObject.s_All.Remove(go);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.m_Kept = true;
		}

		// Components of type T on active objects, for the host.
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				// Only the first T of each object is taken, unlike Unity, which returns every one.
				T component = go.m_Active ? go.GetComponent<T>() : null;
				if (component != null)
				{
					found.Add(component);
				}
			}
			return found.ToArray();
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_Kept;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			s_All.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in m_Components)
			{
				if (component is T)
				{
					return (T)component;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.m_GameObject = this;
			m_Components.Add(component);
			return component;
		}

		public void SetActiveRecursively(bool state)
		{
			m_Active = state;
			foreach (Transform child in transform.m_Children)
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}

		public void SendMessage(string methodName)
		{
			foreach (Component component in m_Components.ToArray())
			{
				PlayerLoop.Call(component, methodName);
			}
		}

		public static GameObject Find(string name)
		{
			return s_All.Find(go => go.m_Active && go.name == name);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		// Like the engine's default, only active objects are searched.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		private static void Collect<T>(Transform node, List<T> found) where T : Component
		{
			if (!node.gameObject.m_Active)
			{
				return;
			}
			foreach (Component component in node.gameObject.m_Components)
			{
				if (component is T)
				{
					found.Add((T)component);
				}
			}
			foreach (Transform child in node.m_Children)
			{
				Collect(child, found);
			}
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
	}

	// Positions are world positions: a parent does not carry its children along.
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 position;
		public Quaternion rotation;
		public Vector3 forward = new Vector3(0, 0, 1);

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = value;
				if (value != null)
				{
					value.m_Children.Add(this);
				}
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public Transform FindChild(string path)
		{
			Transform found = this;
			foreach (string part in path.Split('/'))
			{
				found = found.m_Children.Find(child => child.gameObject.name == part);
				if (found == null)
				{
					return null;
				}
			}
			return found;
		}

		public void LookAt(Vector3 target)
		{
			// Only forward changes and rotation stays as it was, unlike Unity, which turns the
			// rotation.
			forward = (target - position).normalized;
		}
	}
}
