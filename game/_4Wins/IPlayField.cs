/*
 * The board contract used by the game and the AI: cells read and set by coordinates, the lines
 * that can win, a result check, and an event for each set cell.
 */
using System.Collections.Generic;

namespace _4Wins
{
	internal delegate void FieldChangedHandler(object sender, PlayFieldCoordinates coords, FieldState state);

	internal interface IPlayField
	{
		int Size { get; }
		int FieldCount { get; }
		int PlayedFields { get; }
		Line[] Lines { get; }

		FieldState GetField(PlayFieldCoordinates coords);
		void SetField(PlayFieldCoordinates coords, Players player);
		GameState Evaluate();
		List<Line> FindWinningLines();

		event FieldChangedHandler FieldChanged;
	}
}
