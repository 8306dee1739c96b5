/*
 * Base class for board cells that respond to taps. DoHitTest, polled with the current Playground,
 * turns a single-finger tap into a click on the cell hit by a raycast from the main camera. Static
 * fields hold the cell, position and time from when the touch began, so only one tap is tracked at
 * a time across all cells.
 */
using System;
using UnityEngine;

public abstract class ClickableFieldScript : MonoBehaviour
{
	protected ClickableFieldScript()
	{
	}
	
	private static ClickableFieldScript ms_LastClickedField = null;
	private static Vector2 ms_LastClickedPosition;
	private static DateTime ms_LastClickedTime;
	
	private static int ms_DistanceLimit;
	
	/// <summary>
	/// A missing child is ignored, but a found child is expected to have a MeshRenderer; its
	/// LensFlare, if any, is toggled along with it.
	/// </summary>
	protected void EnableMesh(string name, bool enable)
	{
		Transform child = this.transform.FindChild(name);
		
		if (child != null)
		{
			child.GetComponent<MeshRenderer>().enabled = enable;
			
			LensFlare lf = child.GetComponent<LensFlare>();
			
			if (lf)
			{
				lf.enabled = enable;
			}
		}
	}
	
	/// <summary>
	/// Returns null when the ray hits nothing or the hit object has no ClickableFieldScript.
	/// </summary>
	private static ClickableFieldScript GetFieldFromScreenCoords(Vector2 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit))
		{
			return hit.transform.GetComponent<ClickableFieldScript>();
		}
		else
		{
			return null;
		}
	}
	
	internal static void DoHitTest(Playground playground)
	{
		// forget the last click unless exactly one touch is active
		if (Input.touchCount != 1)
		{
			ms_LastClickedField = null;
			return;
		}
		
		Touch touch = Input.GetTouch(0);
		
		if (touch.phase == TouchPhase.Began)
		{
			ms_LastClickedField = GetFieldFromScreenCoords(touch.position);
			ms_LastClickedPosition = touch.position;
			ms_LastClickedTime = DateTime.UtcNow;
			// The tap tolerance is a tenth of the longer screen side; for example, 1920×1080 gives
			// 192 pixels.
			ms_DistanceLimit = (int)(Math.Max(Screen.width, Screen.height) * 0.1f);
		}
		else if (touch.phase == TouchPhase.Ended)
		{
			if (ms_LastClickedField != null)
			{
				TimeSpan timeDiff = DateTime.UtcNow.Subtract(ms_LastClickedTime);
				float distance = Vector2.Distance(ms_LastClickedPosition, touch.position);
				
				// A tap must last under 400 ms and move less than the limit. The release may land
				// on the same cell or on nothing, but not on a different cell.
				if (timeDiff.TotalMilliseconds < 400.0 && distance < ms_DistanceLimit)
				{
					ClickableFieldScript newField = GetFieldFromScreenCoords(touch.position);
					
					if (newField == null || newField == ms_LastClickedField)
					{
						ms_LastClickedField.OnFieldClicked(playground);
					}
				}
			}
		}
	}
	
	protected abstract void OnFieldClicked(Playground playground);
}
