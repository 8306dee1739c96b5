/*
 * Fills the post-game panel's labels from the Playground's result and then shows it. Replay and
 * Back are private handlers reached by message name, and each forwards to the Playground component
 * on the same object.
 */
using UnityEngine;

/// <summary>
/// The panel shown after a game, with its Replay and Back buttons.
/// </summary>
public class SummaryScreen : MonoBehaviour
{
	public GameObject Panel;
	public UILabel ResultLabel;
	public UILabel PointsLabel;
	public UILabel AchievementPointsLabel;
	public UILabel GameTimeLabel;
	
	internal void SetGameResultAndShow(Playground playground, long achievementPoints)
	{
		Player winner = playground.Winner;
		Player local = playground.LocalPlayer;
		
		// The winner is checked first. Without one the text is neutral. Without a local player the
		// winner is named. Otherwise the text is from the local player's view.
		if (winner == null)
		{
			ResultLabel.text = "Game ended";
		}
		else if (local == null)
		{
			ResultLabel.text = "Player " + winner.Name + " won";
		}
		else
		{
			ResultLabel.text = winner.ID == local.ID ? "You won" : "You lost";
		}
		
		PointsLabel.text = playground.PointsWon + " points";
		AchievementPointsLabel.text = achievementPoints + " achievement points";
		// The backslash escapes the colon in the custom format, so 125 seconds shows as "02:05".
		GameTimeLabel.text = playground.GameTime.ToString(@"mm\:ss");
		Panel.SetActiveRecursively(true);
	}
	
	private void OnReplay()
	{
		GetComponent<Playground>().Replay();
	}
	
	private void OnBack()
	{
		// The Playground is told first, then the network is left, and only then is the main menu
		// loaded.
		GetComponent<Playground>().Back();
		uLink.Network.Disconnect(10);
		Application.LoadLevel("MainMenu");
	}
}
