/*
 * Enumerations for the four-in-a-row game: the two players, the contents of a board cell, and the
 * game outcome.
 */
using UnityEngine;

namespace _4Wins
{
	enum Players : int
	{
		Player1 = 1,
		Player2 = 2,
	}

	enum FieldState : int
	{
		Empty = 0,
		/// <summary>
		/// Cell states share their numbers with Players, so a player casts directly to the cell it
		/// occupies.
		/// </summary>
		Player1 = (int)Players.Player1,
		Player2 = (int)Players.Player2,
		FieldStateCount = 3
	}

	enum GameState
	{
		Continue,
		Player1Won,
		Player2Won,
		Stop
	}
}
