using _4Wins;

/// <summary>
/// The choices the main menu makes for the next game.
/// </summary>
internal class GameSetup
{
	internal static GameSetup Instance = new GameSetup();
	
	internal bool SinglePlayer = true;
	internal Players Starter = Players.Player1;
	internal Playground.AIDifficulty AIDifficulty = Playground.AIDifficulty.Normal;
	internal int TurnTime = 30;
}
