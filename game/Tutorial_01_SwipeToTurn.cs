/*
 * Waits until the player has turned the orbit camera more than 2 units from where it started, then
 * moves the tutorial on. If there are TweenColor children, the disabled ones are played; with
 * none, FadeOutFinished at once hides the playground, shows the next panel and plays the flare.
 */
using UnityEngine;

public class Tutorial_01_SwipeToTurn : MonoBehaviour
{
	public OrbitCamera MainCamera;
	public GameObject MyPlayground;
	public GameObject NextPanel;
	public Animation FlareAnimation;
	
	private Vector3 m_StartPosition;
	private bool m_DoUpdate;
	
	void Start()
	{
		if (MainCamera != null)
		{
			m_StartPosition = MainCamera.transform.position;
			// The check is enabled only when a camera is assigned, so Update never reads a missing
			// camera.
			m_DoUpdate = true;
		}
	}
	
	void Update()
	{
		if (m_DoUpdate)
		{
			Vector3 current = MainCamera.transform.position;
			if (Vector3.Distance(current, m_StartPosition) > 2.0f)
			{
				var tweens = this.GetComponentsInChildren<TweenColor>();
				if (tweens != null && tweens.Length > 0)
				{
					foreach(var tween in tweens)
					{
						if (!tween.enabled)
						{
							tween.Play(true);
						}
					}
				}
				else
				{
					FadeOutFinished();
				}
				
				// Cleared so the swipe triggers only once.
				m_DoUpdate = false;
			}
		}
	}
	
	private void FadeOutFinished()
	{
		// hide playground
		if (MyPlayground != null)
		{
			MyPlayground.SetActiveRecursively(false);
		}

		// show next panel
		if (NextPanel != null)
		{
			NextPanel.SetActiveRecursively(true);
		}
		
		// animate flare
		if (FlareAnimation != null)
		{
			FlareAnimation.Play("Blend_Flare");
		}
	}
}
