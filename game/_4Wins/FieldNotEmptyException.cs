/*
 * Exception that keeps the board coordinates it was created with and exposes them through Coords.
 */
using System;

namespace _4Wins
{
	internal class FieldNotEmptyException : Exception
	{
		private PlayFieldCoordinates m_Coords;
		
		internal FieldNotEmptyException(PlayFieldCoordinates kCoords)
		{
			this.m_Coords = kCoords;
		}
		
		internal PlayFieldCoordinates Coords
		{
			get { return this.m_Coords; }
		}
	}
}
