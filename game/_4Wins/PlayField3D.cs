/*
 * Holds an n×n×n cube of field states and counts the placed stones. It raises FieldChanged after
 * each set and builds every straight line of n cells once, in the constructor. Evaluate and
 * FindWinningLines scan those lines anew on each call.
 */
using System.Collections.Generic;

namespace _4Wins
{
	internal class PlayField3D : IPlayField
	{
		private int m_Size;
		private FieldState[,,] m_Fields;
		private int m_PlayedFields;
		private Line[] m_Lines;

		public event FieldChangedHandler FieldChanged;

		internal PlayField3D(int size)
		{
			m_Size = size;
			m_Fields = new FieldState[size, size, size];
			// BuildLines reads m_Size and FieldCount, so it must run after the size is stored.
			m_Lines = BuildLines();
		}

		public int Size
		{
			get { return m_Size; }
		}

		public int FieldCount
		{
			get { return m_Size * m_Size * m_Size; }
		}

		public int PlayedFields
		{
			get { return m_PlayedFields; }
		}

		public Line[] Lines
		{
			get { return m_Lines; }
		}

		public FieldState GetField(PlayFieldCoordinates coords)
		{
			return m_Fields[coords.X, coords.Y, coords.Z];
		}

		public void SetField(PlayFieldCoordinates coords, Players player)
		{
			if (GetField(coords) != FieldState.Empty)
			{
				// A taken field throws before anything changes, so the played count stays right.
				throw new FieldNotEmptyException(coords);
			}

			// Players is cast straight to FieldState, so the player values of the two enums must
			// match.
			FieldState state = (FieldState)player;
			m_Fields[coords.X, coords.Y, coords.Z] = state;
			m_PlayedFields++;

			if (FieldChanged != null)
			{
				FieldChanged(this, coords, state);
			}
		}

		public GameState Evaluate()
		{
			List<Line> won = FindWinningLines();
			if (won.Count > 0)
			{
				// The first winning line found decides, by the colour of its first cell.
				return GetField(won[0][0]) == FieldState.Player1 ? GameState.Player1Won : GameState.Player2Won;
			}
			// A full board with no winning line ends as Stop.
			return m_PlayedFields == FieldCount ? GameState.Stop : GameState.Continue;
		}

		public List<Line> FindWinningLines()
		{
			List<Line> lines = new List<Line>();
			foreach (Line line in m_Lines)
			{
				if (line.IsWinningLine())
				{
					lines.Add(line);
				}
			}
			return lines;
		}

		// Direction k (base 3 digits minus one) and 26 - k point opposite ways, so k = 14..26 are the 13 directions.
		private Line[] BuildLines()
		{
			List<Line> lines = new List<Line>();
			int n = m_Size;
			for (int k = 14; k < 27; k++)
			{
				int dx = k / 9 - 1, dy = k / 3 % 3 - 1, dz = k % 3 - 1;
				for (int i = 0; i < FieldCount; i++)
				{
					int x = i / (n * n), y = i / n % n, z = i % n;
					// A start cell counts only when the far end, start + (n-1)·step, is inside on
					// each axis, so each line is added once, from one end. For n = 4, direction
					// (0,0,1) gives the 16 starts with z = 0.
					if (IsInside(x + dx * (n - 1)) && IsInside(y + dy * (n - 1)) && IsInside(z + dz * (n - 1)))
					{
						PlayFieldCoordinates[] coords = new PlayFieldCoordinates[n];
						for (int j = 0; j < n; j++)
						{
							coords[j] = new PlayFieldCoordinates(x + j * dx, y + j * dy, z + j * dz);
						}
						lines.Add(new Line(this, coords));
					}
				}
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Checks a single coordinate against 0..size-1.
		/// </summary>
		private bool IsInside(int value)
		{
			return value >= 0 && value < m_Size;
		}
	}
}
