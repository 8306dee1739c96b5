/*
 * Helpers that start a level in the host, step frames until a condition holds, and read fields and
 * labels by object name. The assembly attribute runs tests one at a time, since they share the
 * static host, scene, console and PlayerData.Instance.
 */
using System;
using System.IO;
using _4Wins;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Drives the host's levels as a player would.
	internal static class Play
	{
		internal static StringWriter Output;

		internal static Playground Start(params string[] args)
		{
			// A fresh PlayerData and a fresh Output keep earlier tests' scores, achievements and
			// console text out of this one.
			PlayerData.Instance = new PlayerData();
			Console.SetOut(Output = new StringWriter());
			Host.Setup(args);
			return Playground();
		}

		internal static Playground Playground()
		{
			GameObject playground = GameObject.Find("Playground");
			return playground != null ? playground.GetComponent<Playground>() : null;
		}

		internal static void Until(Func<bool> done, double seconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			// Steps frames until done or the wall-clock deadline; the final check evaluates done
			// again, so a condition met on the last frame passes.
			while (!done() && DateTime.UtcNow < end)
			{
				Host.Frame();
			}
			Assert.True(done(), "timed out");
		}

		internal static FieldState Field(int x, int y, int z)
		{
			return Playground().Playfield.GetField(new PlayFieldCoordinates(x, y, z));
		}

		internal static GameObject Find(string name)
		{
			return GameObject.Find(name);
		}

		internal static string Label(string name)
		{
			GameObject label = GameObject.Find(name);
			return label != null ? label.GetComponent<UILabel>().text : null;
		}

		// Two humans on one board: Player2, the local player, fills the row x = 1 of layer 0.
		internal static Playground HumansPlayToPlayer2sWin()
		{
			Playground playground = Start("game", "--players", "human-human");
			// Player1 plays 000, 001, 002 and then 233 instead of 003, so Player2's fourth stone,
			// 103, ends the game after 8 stones.
			foreach (string field in new[] { "000", "100", "001", "101", "002", "102", "233", "103" })
			{
				Host.Execute("tap " + string.Join(" ", field.ToCharArray()));
			}
			Host.Frame();
			Assert.Equal(Players.Player2, playground.Winner.ID);
			return playground;
		}
	}
}
