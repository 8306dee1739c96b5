/*
 * Drives one board cell. SetField shows the red or blue ball for the owning player and disables
 * the collider so the cell can't be tapped again. ShowFlare and TurnOffFlare light the shown ball
 * and start its animation. A tap is forwarded to the Playground with the coordinates stored by
 * SetCoords.
 */
using _4Wins;
using UnityEngine;

public class FieldScript : ClickableFieldScript
{
	private PlayFieldCoordinates	m_Coords;
	private FieldState				m_State;
	private LensFlare				m_Flare;
	
	public FieldScript()
	{
	}
	
	private void Start()
	{
		this.EnableMesh("Red_Ball", false);
		this.EnableMesh("Blue_Ball", false);
	}
	
	/// <summary>
	/// After TurnOffFlare starts the animation, the flare stays on until the animation stops, then
	/// is disabled and released.
	/// </summary>
	private void Update()
	{
		if (m_Flare)
		{
			Animation anim = m_Flare.animation;
			
			if (anim == null || !anim.isPlaying)
			{
				m_Flare.enabled = false;
				m_Flare = null;
			}
		}
	}
	
	private static string GetMeshNameFromState(FieldState state)
	{
		if (state == FieldState.Player1)
			return "Red_Ball";
		else if (state == FieldState.Player2)
			return "Blue_Ball";
		return string.Empty;
	}
	
	internal void SetCoords(PlayFieldCoordinates kCoords)
	{
		this.m_Coords = kCoords;
	}
	
	internal void SetField(FieldState kState)
	{
		if (kState == FieldState.Player1 || kState == FieldState.Player2)
		{
			this.EnableMesh(GetMeshNameFromState(kState), true);

			if (this.collider != null)
			{
				this.collider.enabled = false;
			}
		}
		else
		{
			// Clearing the state hides both balls but leaves the collider as it is.
			this.EnableMesh("Red_Ball", false);
			this.EnableMesh("Blue_Ball", false);
		}
		
		m_State = kState;
	}
	
	public void ShowFlare()
	{
		string name = GetMeshNameFromState(m_State);
		
		if (!string.IsNullOrEmpty(name))
		{
			Transform child = transform.FindChild(name);
			
			if (child != null)
			{
				// Drops any pending turn-off so Update won't disable the flare shown here.
				m_Flare = null;
				Animation anim = child.animation;
				
				if (anim)
				{
					anim.Stop();
				}
				
				LensFlare lf = child.GetComponent<LensFlare>();
				
				if (lf)
				{
					lf.enabled = true;
					lf.brightness = 1.0f;
				}
			}
		}
	}
	
	public void TurnOffFlare()
	{
		string name = GetMeshNameFromState(m_State);
		
		if (!string.IsNullOrEmpty(name))
		{
			Transform child = transform.FindChild(name);
			
			if (child != null)
			{
				Animation anim = child.animation;
				
				if (anim)
				{
					anim.Play();
				}
				
				m_Flare = child.GetComponent<LensFlare>();
			}
		}
	}
	
	protected override void OnFieldClicked(Playground playground)
	{
		playground.OnFieldClicked(m_Coords);
	}
}
