// Stand-ins for the game's online services: the OpenFeint achievement service and the client of
// the game's lobby server. Each prints what it was sent; neither reaches a server.
using System;

public class OpenFeintInterface
{
	public static readonly OpenFeintInterface Instance = new OpenFeintInterface();

	public void GrantAchievement(int id)
	{
		Console.WriteLine("OpenFeint: achievement " + id);
	}
}

public class LobbyClient
{
	public static readonly LobbyClient Instance = new LobbyClient();

	public void UpdateStats(ulong playTime, uint gamesPlayed, uint gamesWon, uint gamesLost, uint stonesPlaced, short turnTime, short ai)
	{
		Console.WriteLine(string.Format("Lobby: stats play time {0}, played {1}, won {2}, lost {3}, stones {4}, turn time {5}, AI {6}",
			playTime, gamesPlayed, gamesWon, gamesLost, stonesPlaced, turnTime, ai));
	}
}
