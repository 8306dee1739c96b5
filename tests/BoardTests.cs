/*
 * Tests the 4×4×4 board model directly: the set of winning lines, win detection along straight and
 * diagonal directions, the rule that a taken field cannot be set again, and that a full board with
 * no line ends as Stop rather than a win. PlayerAITests reuses At and Draw from here.
 */
using System.Linq;
using _4Wins;
using Xunit;

namespace Tests
{
	public class BoardTests
	{
		// a full board without a line, field i at (i / 16, i / 4 % 4, i % 4)
		internal const string Draw = "2221211212222221112112112121221212122212211211211212112111222111";

		/// <summary>
		/// Maps 0..63 to coordinates with x as the slowest digit; e.g. 37 gives (2, 1, 1), since 37
		/// / 16 = 2, 37 / 4 = 9 and 9 % 4 = 1, and 37 % 4 = 1.
		/// </summary>
		internal static PlayFieldCoordinates At(int i)
		{
			return new PlayFieldCoordinates(i / 16, i / 4 % 4, i % 4);
		}

		[Fact]
		public void HasThe76LinesOfEachKind()
		{
			Line[] lines = new PlayField3D(4).Lines;
			// Each line's four coordinates are turned into strings, sorted and joined, so a line
			// is counted once whatever order its fields come in.
			Assert.Equal(76, lines.Select(l => string.Join("", Enumerable.Range(0, 4).Select(i => l[i].ToString()).OrderBy(s => s))).Distinct().Count());
			// The four kinds below add up to the 76 lines: 32 + 16 + 24 + 4.
			Assert.Equal(32, lines.Count(l => l.IsHorizontal()));
			Assert.Equal(16, lines.Count(l => l.IsVertical()));
			Assert.Equal(24, lines.Count(l => l.IsDiagonal2D()));
			Assert.Equal(4, lines.Count(l => l.IsDiagonal3D()));
			// Counts lines lying in the y-layer of their first field: 4 layers of 10 lines each (4
			// + 4 rows and 2 diagonals). Y and 3 - Y are never equal, so a line may not also pass
			// as lying in the mirrored layer.
			Assert.Equal(40, lines.Count(l => l.IsOnSameLayer(new PlayFieldCoordinates(0, l[0].Y, 0)) && !l.IsOnSameLayer(new PlayFieldCoordinates(0, 3 - l[0].Y, 0))));
		}

		[Theory]
		[InlineData(0, 0, 1)]
		[InlineData(1, 1, 0)]
		[InlineData(1, 1, 1)]
		public void FourInALineOfAnyKindWins(int dx, int dy, int dz)
		{
			// Stone i goes to i·(dx, dy, dz): (0, 0, 1) is a straight line along z, (1, 1, 0) a
			// diagonal within a layer, and (1, 1, 1) the space diagonal from (0, 0, 0) to (3, 3,
			// 3).
			PlayField3D field = new PlayField3D(4);
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(GameState.Continue, field.Evaluate());
				field.SetField(new PlayFieldCoordinates(i * dx, i * dy, i * dz), Players.Player2);
			}
			Assert.Equal(GameState.Player2Won, field.Evaluate());
			Assert.Single(field.FindWinningLines());
		}

		[Fact]
		public void TakenFieldThrowsAndEachSetFiresOnce()
		{
			PlayField3D field = new PlayField3D(4);
			int changes = 0;
			// The counter shows the rejected second SetField raised no FieldChanged and left
			// Player1's stone in place.
			field.FieldChanged += (sender, coords, state) => changes++;
			field.SetField(At(5), Players.Player1);
			Assert.Throws<FieldNotEmptyException>(() => field.SetField(At(5), Players.Player2));
			Assert.Equal(1, changes);
			Assert.Equal(FieldState.Player1, field.GetField(At(5)));
		}

		[Fact]
		public void FullBoardWithoutLineIsStop()
		{
			PlayField3D field = new PlayField3D(4);
			// Fields are filled in index order from Draw, and Evaluate is checked before each
			// move, so no partial board may already show a line.
			for (int i = 0; i < 64; i++)
			{
				Assert.Equal(GameState.Continue, field.Evaluate());
				field.SetField(At(i), (Players)(Draw[i] - '0'));
			}
			Assert.Equal(GameState.Stop, field.Evaluate());
		}
	}
}
