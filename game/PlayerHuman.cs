using _4Wins;

internal class PlayerHuman : Player
{
	internal PlayerHuman(Players id)
		: base(id, true)
	{
	}

	// A human moves by tapping a field.
	internal override void Move(IPlayField field)
	{
	}
}
