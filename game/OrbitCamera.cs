using System;
using UnityEngine;

/// <summary>
/// Turns the camera around the board's centre with a one-finger drag, at the same distance and
/// looking at the centre.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
	public Vector3 Center;
	public float DegreesPerPixel = 0.3f;
	
	void Update()
	{
		if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Moved)
		{
			return;
		}
		
		Vector2 delta = Input.GetTouch(0).deltaPosition;
		Vector3 offset = transform.position - Center;
		double distance = offset.magnitude;
		double toRadians = DegreesPerPixel * Math.PI / 180.0;
		double yaw = Math.Atan2(offset.x, offset.z) + delta.x * toRadians;
		double pitch = Math.Asin(offset.y / distance) - delta.y * toRadians;
		pitch = Math.Max(-1.4, Math.Min(1.4, pitch));
		
		transform.position = Center + new Vector3((float)(Math.Cos(pitch) * Math.Sin(yaw)), (float)Math.Sin(pitch), (float)(Math.Cos(pitch) * Math.Cos(yaw))) * (float)distance;
		transform.LookAt(Center);
	}
}
