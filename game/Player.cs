using _4Wins;

internal abstract class Player
{
	private Players m_ID;
	private bool m_IsHuman;

	protected Player(Players id, bool isHuman)
	{
		m_ID = id;
		m_IsHuman = isHuman;
	}

	internal Players ID
	{
		get { return m_ID; }
	}

	internal bool IsHuman
	{
		get { return m_IsHuman; }
	}

	internal string Name
	{
		get { return m_ID.ToString(); }
	}

	// Called by Playground when a computer player's thinking time is up.
	internal abstract void Move(IPlayField field);
}
