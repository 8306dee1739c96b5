// Stand-in for the Unity engine's built-in components: renderers, colliders (spheres for the
// raycasts), audio, animation, lens flares and the camera. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Collider carries its own radius, unlike Unity, where only SphereCollider has one, and
	/// Animation.Play ignores the clip it is given.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public float radius = 1.0f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1.0f;
	}

	// Its time runs on while it plays.
	public class AudioSource : Behaviour
	{
		private float m_Time;
		private DateTime m_Since;
		private bool m_Playing;

		public float time
		{
			get { return m_Playing ? m_Time + (float)(DateTime.UtcNow - m_Since).TotalSeconds : m_Time; }
			set { m_Time = value; m_Since = DateTime.UtcNow; }
		}

		public void Play()
		{
			m_Since = DateTime.UtcNow;
			m_Playing = true;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}

	// Every clip lasts length seconds.
	public class Animation : Behaviour
	{
		public float length = 1.0f;
		private DateTime m_Until;

		public bool isPlaying
		{
			get { return DateTime.UtcNow < m_Until; }
		}

		public void Play()
		{
			m_Until = DateTime.UtcNow.AddSeconds(length);
		}

		public void Play(string clip)
		{
			Play();
		}

		public void Stop()
		{
			m_Until = DateTime.MinValue;
		}
	}

	// A pinhole camera looking along its transform's forward, the world's up kept up.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;

		/// <summary>
		/// Any camera on an active object counts here, unlike Unity, which needs it enabled and
		/// tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = FindObjectsOfType<Camera>();
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		private void Axes(out Vector3 right, out Vector3 up, out float scale)
		{
			Vector3 forward = transform.forward;
			right = Vector3.Cross(new Vector3(0, 1, 0), forward).normalized;
			up = Vector3.Cross(forward, right);
			scale = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
		}

		public Ray ScreenPointToRay(Vector2 position)
		{
			Vector3 right, up;
			float scale;
			Axes(out right, out up, out scale);
			float x = (2.0f * position.x / Screen.width - 1.0f) * scale * Screen.width / Screen.height;
			float y = (2.0f * position.y / Screen.height - 1.0f) * scale;
			return new Ray(transform.position, (transform.forward + right * x + up * y).normalized);
		}

		/// <summary>
		/// Gives a Vector2, unlike Unity, whose Vector3 also carries depth.
		/// </summary>
		public Vector2 WorldToScreenPoint(Vector3 point)
		{
			Vector3 right, up;
			float scale;
			Axes(out right, out up, out scale);
			Vector3 d = point - transform.position;
			float depth = Vector3.Dot(d, transform.forward);
			float x = Vector3.Dot(d, right) / depth / scale * Screen.height / Screen.width;
			float y = Vector3.Dot(d, up) / depth / scale;
			return new Vector2((x + 1.0f) * Screen.width / 2.0f, (y + 1.0f) * Screen.height / 2.0f);
		}
	}
}
