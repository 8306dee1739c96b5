/*
 * Drives full games through the host's commands: taps against the AI until a line wins, a turn
 * timer running out, scoring, rank and achievements after a two-human win, the after-game screens,
 * and a swipe that turns the camera. Each test starts with Play.Start, which resets PlayerData and
 * the captured console output.
 */
using System.Linq;
using _4Wins;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GameTests
	{
		[Fact]
		public void HumanTapsAndTheComputerAnswersUntilALineWins()
		{
			Playground playground = Play.Start("game", "--ai", "Hard");
			// i * 37 % 64 visits each index 0..63 once because 37 and 64 share no factor, e.g. 0,
			// 37, 10, 47, so the human's taps spread over the board.
			foreach (int[] c in Enumerable.Range(0, 64).Select(i => i * 37 % 64).Select(i => new[] { i / 16, i / 4 % 4, i % 4 }))
			{
				// Skips the tap once the game is over or when the AI already holds that field.
				if (playground.GameState != GameState.Continue || Play.Field(c[0], c[1], c[2]) != FieldState.Empty)
				{
					continue;
				}
				int played = playground.PlayedFields;
				Host.Execute(string.Format("tap {0} {1} {2}", c[0], c[1], c[2]));
				Assert.Equal(FieldState.Player1, Play.Field(c[0], c[1], c[2]));
				// Waits up to 4 seconds for two more stones (the human's and the AI's answer) or
				// for the game to leave Continue.
				Play.Until(() => playground.PlayedFields == played + 2 || playground.GameState != GameState.Continue, 4);
			}
			Play.Until(() => playground.GameState == GameState.Stop, 1);
			// The AI, Player2, wins, and the human's PointsWon is the 10 points of a lost game.
			Assert.Equal(Players.Player2, playground.Winner.ID);
			Assert.Equal(10, playground.PointsWon);
			Line line = playground.Playfield.FindWinningLines()[0];
			for (int i = 0; i < 4; i++)
			{
				// Each winning field is found by name from its X, Y and Z digits, e.g. Field_021,
				// and its Blue_Ball must be shown with its LensFlare on.
				Transform ball = Play.Find(string.Format("Field_{0}{1}{2}", line[i].X, line[i].Y, line[i].Z)).transform.FindChild("Blue_Ball");
				Assert.True(ball.renderer.enabled && ball.GetComponent<LensFlare>().enabled);
			}

			// a tap on a taken field places no stone
			int stones = playground.PlayedFields;
			Host.Execute(string.Format("tap {0} {1} {2}", line[0].X, line[0].Y, line[0].Z));
			Assert.Equal(stones, playground.PlayedFields);
		}

		[Fact]
		public void TheTurnTimerTurnsRedAndAPlayerOutOfTimeLoses()
		{
			Playground playground = Play.Start("game", "--turn", "7");
			// With a 7-second turn, the label reaches "05" within 3 seconds and must then be red.
			Play.Until(() => Play.Label("TurnTimeLabel") == "05", 3);
			Assert.Equal(Color.red, Play.Find("TurnTimeLabel").GetComponent<UILabel>().color);
			// Nobody moves, so the time runs out and Player2 wins; the local player sees "You
			// lost".
			Play.Until(() => playground.GameState == GameState.Stop, 7);
			Assert.Equal(Players.Player2, playground.Winner.ID);
			Assert.Equal("You lost", Play.Label("Result"));

			// A turn time of 0 shows "00" after a short wait.
			Play.Start("game", "--turn", "0");
			Host.Execute("wait 0.2");
			Assert.Equal("00", Play.Label("TurnTimeLabel"));
		}

		[Fact]
		public void AWinEarnsPointsARankAndSendsTheStats()
		{
			Playground playground = Play.HumansPlayToPlayer2sWin();
			Host.Frame();
			// (10 points + 56 free fields) x 8 for Normal x 1.0 for a novice
			Assert.Equal(528, playground.PointsWon);
			// with First Move, Horizontal Winner, Layer Winner and then Apprentice
			Assert.Equal("2778", Play.Label("Score"));
			Assert.Equal("Apprentice", Play.Label("Rank"));
			Assert.Equal("20%", Play.Label("Progress"));
			Assert.True(Play.Find("NewRankPanel") != null);
			// Output holds all console text since Play.Start; the stats line reports the one game
			// won with Player2's 4 stones.
			Assert.Contains("played 1, won 1, lost 0, stones 4, turn time 10, AI 2", Play.Output.ToString());
		}

		[Fact]
		public void AchievementsPopUpOnceAndGoToOpenFeint()
		{
			Play.HumansPlayToPlayer2sWin();
			Host.Frame();
			string[] shown = UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == "Description").Select(l => l.text).ToArray();
			Assert.Equal(new[] { "First Move", "Horizontal Winner", "Layer Winner", "Apprentice" }, shown);
			// Splitting on the marker gives one more piece than it has occurrences, so 4 means one
			// send per achievement shown.
			Assert.Equal(4, Play.Output.ToString().Split("achievement 1612062").Length - 1);
		}

		[Fact]
		public void AfterAGameTheSummaryReplayAndTheWaysBackToTheMenu()
		{
			Playground playground = Play.HumansPlayToPlayer2sWin();
			Host.Frame();
			Assert.Equal("You won", Play.Label("Result"));
			Assert.Equal("528 points", Play.Label("Points"));
			// Only the last GUI line of the rendered frame is checked.
			Assert.StartsWith("GUI: Player Player2 won the game in 0:00:00:0", Host.Render().Split('\n').Last(l => l.StartsWith("GUI")));

			Host.Execute("press Replay");
			Host.Frame();
			// Replay builds a new Playground object with Player1 to move again.
			Assert.NotSame(playground, Play.Playground());
			Assert.Contains("turn: Player1", Host.Render());
			Host.Execute("press Abort");
			Assert.True(Host.Ended);

			Play.HumansPlayToPlayer2sWin();
			Host.Execute("press Back");
			Assert.True(Host.Ended);

			Play.HumansPlayToPlayer2sWin();
			// A tap at a bare screen point does not leave the victory screen; tapping the
			// VictoryScreen object does.
			Host.Execute("tap 400 240");
			Assert.False(Host.Ended);
			Host.Execute("tap VictoryScreen");
			Assert.True(Host.Ended);
		}

		[Fact]
		public void ASwipeTurnsTheBoardAndPlacesNoStone()
		{
			Playground playground = Play.Start("game", "--players", "human-human");
			Transform camera = Camera.main.transform;
			Vector3 start = camera.position;
			Host.Execute("swipe 20 0");
			// The camera must move more than 10 units yet keep its distance from the origin to 3
			// decimals, so the board turns about the origin, and no stone is placed.
			Host.Execute("swipe 200 -100");
			Assert.True(Vector3.Distance(start, camera.position) > 10);
			Assert.Equal(start.magnitude, camera.position.magnitude, 3);
			Assert.Equal(0, playground.PlayedFields);
		}
	}
}
