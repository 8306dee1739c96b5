/*
 * Shows the end-of-game result once the playground's state leaves Continue. A finished touch on
 * this object's collider returns to the main menu.
 */
using UnityEngine;

public class VictoryScreen : MonoBehaviour
{
    public Transform Playground = null;

    void Start()
	{
	}
	
	void OnGUI()
	{
        Playground playGround = Playground.GetComponent<Playground>();
        if (playGround.GameState != _4Wins.GameState.Continue)
        {
            int w = 250;
            int h = 100;
            // The 250 by 100 area is centred on screen. On an 800 by 600 screen it starts at (275,
            // 250).
            GUILayout.BeginArea(new Rect((Screen.width - w) / 2, (Screen.height - h) / 2, w, h));
            if (playGround.Winner != null)
            {
                // Without a winner, a generic message is shown instead.
                GUILayout.Label(string.Format("Player {0} won the game in {1:G}.\r\nYou got {2} points.",playGround.Winner.Name, playGround.GameTime, playGround.PointsWon));
            }
            else
            {
                GUILayout.Label("Unknown end of game reason");
            }
            GUILayout.EndArea();
        }
	}

    void Update()
    {
        // Only the first touch is read, and only in the frame it ends.
        if (Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Ended)
        {
            return;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        RaycastHit hitInfo;
        // The menu loads only when the ray's first hit is this object's own transform.
        if (Physics.Raycast(ray, out hitInfo) && hitInfo.transform == this.transform)
        {
            Application.LoadLevel("MainMenu");
        }
    }
}
