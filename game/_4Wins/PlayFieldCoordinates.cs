/*
 * A mutable value holding one field's X, Y and Z, printed as "(x, y, z)". Both the board and the
 * AI's cell index are built from it.
 */
namespace _4Wins
{
	internal struct PlayFieldCoordinates
	{
		internal PlayFieldCoordinates(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		internal int X { get; set; }

		// the layer (height)
		internal int Y { get; set; }

		internal int Z { get; set; }

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2})", X, Y, Z);
		}
	}
}
