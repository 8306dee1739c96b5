/*
 * Tutorial cell that polls for taps itself on each physics step. Once tapped, it swaps its dummy
 * ball for a red one, disables its collider and sends OnFieldClicked to EventTarget.
 */
using UnityEngine;

public class TutorialFieldScript : ClickableFieldScript
{
	public GameObject EventTarget;
	
	public TutorialFieldScript()
	{
	}
	
	protected override void OnFieldClicked(Playground playground)
	{
		if (EventTarget != null)
		{
			this.EnableMesh("Dummy_Ball", false);
			this.EnableMesh("Red_Ball", true);
			
			if (this.collider != null)
			{
				this.collider.enabled = false;
			}
			
			this.EventTarget.SendMessage("OnFieldClicked");
		}
	}
	
	private void FixedUpdate()
	{
		// Passes a null Playground, which this class's OnFieldClicked never uses.
		ClickableFieldScript.DoHitTest(null);
	}
}
