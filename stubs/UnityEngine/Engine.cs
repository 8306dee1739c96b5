// Stand-in for the Unity engine's player loop, level loading, input, physics raycasts and
// immediate-mode GUI: the host drives it frame by frame. Not the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> ms_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static GameObject ms_MouseDownOn;
		private static bool ms_MouseWasDown;

		internal static event Action BeforeFrame;

		// Calls a method of that name and parameter count, public or not, if the component has one.
		internal static void Call(Component target, string name, params object[] args)
		{
			Type type = target.GetType();
			(Type, string, int) key = (type, name, args.Length);
			MethodInfo method;
			if (!ms_Methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length == args.Length)
						{
							method = m;
							break;
						}
					}
				}
				ms_Methods[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		// Sends a message to every behaviour of every active object.
		internal static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour behaviour in Live())
			{
				Call(behaviour, name, args);
			}
		}

		private static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (go.m_Active)
				{
					foreach (Component component in go.m_Components)
					{
						MonoBehaviour behaviour = component as MonoBehaviour;
						if (behaviour != null && behaviour.enabled)
						{
							live.Add(behaviour);
						}
					}
				}
			}
			return live;
		}

		private static void Run(string name)
		{
			foreach (MonoBehaviour behaviour in Live())
			{
				if (behaviour.m_Destroyed || !behaviour.enabled || !behaviour.m_GameObject.m_Active)
				{
					continue;
				}
				if (!behaviour.m_Awoken)
				{
					behaviour.m_Awoken = true;
					Call(behaviour, "Awake");
				}
				if (!behaviour.m_Started)
				{
					behaviour.m_Started = true;
					Call(behaviour, "Start");
				}
				if (name != null)
				{
					Call(behaviour, name);
				}
			}
		}

		// One frame: network messages, Awake and Start, the mouse, FixedUpdate, Update, OnGUI, then a
		// pending level load. The touches set for it are used up.
		public static void RunFrame()
		{
			if (BeforeFrame != null)
			{
				BeforeFrame();
			}
			GUILayout.drawn.Clear();
			Run(null);
			Mouse();
			Run("FixedUpdate");
			Run("Update");
			Run("OnGUI");
			Input.SetTouches();
			Application.LoadPending();
		}

		private static void Mouse()
		{
			if (Input.mouseHeld != ms_MouseWasDown)
			{
				RaycastHit hit;
				GameObject over = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) ? hit.transform.gameObject : null;
				if (Input.mouseHeld)
				{
					ms_MouseDownOn = over;
				}
				else if (over != null && over == ms_MouseDownOn)
				{
					over.SendMessage("OnMouseUp");
				}
				ms_MouseWasDown = Input.mouseHeld;
			}
		}
	}

	public static class Application
	{
		private static readonly List<string> ms_Levels = new List<string>();
		private static readonly Dictionary<string, Action> ms_Builders = new Dictionary<string, Action>();
		private static string ms_Pending;

		public static int targetFrameRate = 30;
		public static int loadedLevel;
		public static string loadedLevelName;

		// The host registers a builder for each level; its index is the order of registration.
		public static void RegisterLevel(string name, Action builder)
		{
			if (!ms_Levels.Contains(name))
			{
				ms_Levels.Add(name);
			}
			ms_Builders[name] = builder;
		}

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name)
		{
			ms_Pending = name;
		}

		public static void LoadLevel(int index)
		{
			ms_Pending = ms_Levels[index];
		}

		internal static void LoadPending()
		{
			string name = ms_Pending;
			ms_Pending = null;
			if (name == null)
			{
				return;
			}
			if (!ms_Builders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' is not registered");
				return;
			}
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (go.transform.parent == null && !go.m_Kept)
				{
					Object.Destroy(go);
				}
			}
			loadedLevel = ms_Levels.IndexOf(name);
			loadedLevelName = name;
			ms_Builders[name]();
			PlayerLoop.Broadcast("OnLevelWasLoaded", loadedLevel);
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		private static Touch[] ms_Touches = new Touch[0];

		public static Vector2 mousePosition;
		public static bool mouseHeld;

		public static int touchCount
		{
			get { return ms_Touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return ms_Touches[index];
		}

		// The host sets the touches of the next frame.
		public static void SetTouches(params Touch[] touches)
		{
			ms_Touches = touches;
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("ERROR: " + message);
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public static class Physics
	{
		// The nearest enabled sphere collider of an active object along the ray.
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			hit.distance = float.MaxValue;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled)
				{
					continue;
				}
				Vector3 toCentre = collider.transform.position - ray.origin;
				float along = Vector3.Dot(toCentre, ray.direction);
				float miss = toCentre.sqrMagnitude - along * along;
				float radius = collider.radius;
				if (along > 0 && miss <= radius * radius && along < hit.distance)
				{
					hit.distance = along;
					hit.transform = collider.transform;
				}
			}
			return hit.transform != null;
		}
	}

	// What OnGUI drew in the last frame is kept in drawn for the host.
	public static class GUILayout
	{
		public static readonly List<string> drawn = new List<string>();

		public static void BeginArea(Rect area)
		{
		}

		public static void Label(string text)
		{
			drawn.Add(text);
		}

		public static void EndArea()
		{
		}
	}

	public class RPCAttribute : Attribute
	{
	}
}
