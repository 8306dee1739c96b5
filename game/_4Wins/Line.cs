/*
 * A line of cells on one board. It reports whether one player holds all of it, and classifies its
 * direction by how many axes differ between its first and last cell, with Y as the layer.
 */
namespace _4Wins
{
	internal class Line
	{
		private IPlayField m_Field;
		private PlayFieldCoordinates[] m_Coords;

		internal Line(IPlayField field, PlayFieldCoordinates[] coords)
		{
			m_Field = field;
			m_Coords = coords;
		}

		internal PlayFieldCoordinates this[int index]
		{
			get { return m_Coords[index]; }
		}

		internal bool IsWinningLine()
		{
			// The first cell's owner must hold every cell, so an empty first cell ends the check
			// at once.
			FieldState owner = m_Field.GetField(m_Coords[0]);
			if (owner == FieldState.Empty)
			{
				return false;
			}
			foreach (PlayFieldCoordinates coords in m_Coords)
			{
				if (m_Field.GetField(coords) != owner)
				{
					return false;
				}
			}
			return true;
		}

		internal bool IsHorizontal()
		{
			return ChangingAxes() == 1 && IsFlat();
		}

		internal bool IsVertical()
		{
			return ChangingAxes() == 1 && !IsFlat();
		}

		internal bool IsDiagonal2D()
		{
			return ChangingAxes() == 2;
		}

		internal bool IsDiagonal3D()
		{
			return ChangingAxes() == 3;
		}

		internal bool IsOnSameLayer(PlayFieldCoordinates coords)
		{
			// Only a flat line, with the same Y at both ends, has a layer. A vertical line never
			// counts as lying on one.
			return IsFlat() && coords.Y == m_Coords[0].Y;
		}

		private bool IsFlat()
		{
			return m_Coords[0].Y == m_Coords[m_Coords.Length - 1].Y;
		}

		/// <summary>
		/// For example, (0,0,0) to (3,0,3) changes X and Z, giving 2, which makes it a 2D diagonal.
		/// </summary>
		private int ChangingAxes()
		{
			PlayFieldCoordinates first = m_Coords[0];
			PlayFieldCoordinates last = m_Coords[m_Coords.Length - 1];
			return (first.X != last.X ? 1 : 0) + (first.Y != last.Y ? 1 : 0) + (first.Z != last.Z ? 1 : 0);
		}
	}
}
