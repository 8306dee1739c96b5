/*
 * Checks that the AI completes its own three in a line, blocks the opponent's three when it holds
 * only two, and on a board with one empty field plays that field at both levels.
 */
using _4Wins;
using Xunit;

namespace Tests
{
	public class PlayerAITests
	{
		// the AI holds aiStones of (i, 0, 0), the opponent 5 - aiStones of (i, 3, 3)
		[Theory]
		[InlineData(3)]
		[InlineData(2)]
		public void CompletesItsThreeOrBlocksTheOpponents(int aiStones)
		{
			PlayField3D field = new PlayField3D(4);
			// With aiStones 3, the AI holds (0..2, 0, 0) and the opponent two stones, so (3, 0, 0)
			// wins; with 2, the opponent holds (0..2, 3, 3), so the AI must take (3, 3, 3).
			for (int i = 0; i < 3; i++)
			{
				if (i < aiStones)
				{
					field.SetField(new PlayFieldCoordinates(i, 0, 0), Players.Player2);
				}
				if (i < 5 - aiStones)
				{
					field.SetField(new PlayFieldCoordinates(i, 3, 3), Players.Player1);
				}
			}
			new PlayerAI(Players.Player2, 4, 1.0f, false).Move(field);
			Assert.Equal(FieldState.Player2, field.GetField(aiStones == 3 ? new PlayFieldCoordinates(3, 0, 0) : new PlayFieldCoordinates(3, 3, 3)));
		}

		[Fact]
		public void PlaysOnlyEmptyFields()
		{
			foreach (float level in new float[] { 0.0f, 1.0f })
			{
				PlayField3D field = new PlayField3D(4);
				// Starting at 1 leaves only field 0 empty, and the Draw pieces show no line.
				for (int i = 1; i < 64; i++)
				{
					field.SetField(BoardTests.At(i), (Players)(BoardTests.Draw[i] - '0'));
				}
				new PlayerAI(Players.Player2, 4, level, true).Move(field);
				Assert.Equal(FieldState.Player2, field.GetField(BoardTests.At(0)));
			}
		}
	}
}
