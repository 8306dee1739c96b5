using System;
using System.Collections.Generic;

/// <summary>
/// The player's score, statistics, granted achievements and unlocked settings, kept in memory for
/// the whole run.
/// </summary>
internal class PlayerData
{
	private static readonly int[] ms_TurnTimes = { 30, 10, 6, 4 };
	
	internal static PlayerData Instance = new PlayerData();
	
	private readonly HashSet<Achievements.AchievementList> m_Achievements = new HashSet<Achievements.AchievementList>();
	private ulong m_Score;
	private int m_GamesPlayed;
	private int m_GamesWon;
	private int m_GamesLost;
	private int m_WinsInARow;
	private int m_StonesPlaced;
	private int m_TotalPlayTime;
	private Playground.AIDifficulty m_AvailableAI = Playground.AIDifficulty.Normal;
	private int m_AvailableTurnTime = ms_TurnTimes[0];
	
	internal ulong Score { get { return m_Score; } }
	internal int GamesPlayed { get { return m_GamesPlayed; } }
	internal int GamesWon { get { return m_GamesWon; } }
	internal int GamesLost { get { return m_GamesLost; } }
	internal int WinsInARow { get { return m_WinsInARow; } }
	internal int StonesPlaced { get { return m_StonesPlaced; } }
	internal int TotalPlayTime { get { return m_TotalPlayTime; } }
	internal Playground.AIDifficulty AvailableAI { get { return m_AvailableAI; } }
	internal int AvailableTurnTime { get { return m_AvailableTurnTime; } }
	
	internal void AddScore(ulong points)
	{
		m_Score += points;
	}
	
	internal void IncGamesPlayed()
	{
		m_GamesPlayed++;
	}
	
	internal int IncGamesWon()
	{
		m_WinsInARow++;
		return ++m_GamesWon;
	}
	
	internal void IncGamesLost()
	{
		m_GamesLost++;
		m_WinsInARow = 0;
	}
	
	internal void OnGameNotWon()
	{
		m_WinsInARow = 0;
	}
	
	internal int IncStonesPlaced()
	{
		return ++m_StonesPlaced;
	}
	
	internal int AddPlayTime(int seconds)
	{
		m_TotalPlayTime += seconds;
		return m_TotalPlayTime;
	}
	
	/// <summary>
	/// True only the first time for an id; the points then count towards the score.
	/// </summary>
	internal bool GrantAchievement(Achievements.AchievementList id, int points)
	{
		if (!m_Achievements.Add(id))
		{
			return false;
		}
		m_Score += (ulong)points;
		return true;
	}
	
	/// <summary>
	/// A win against the hardest AI level available unlocks the next one; a win with the shortest
	/// turn time available unlocks the next shorter one (30, 10, 6, 4 s).
	/// </summary>
	internal void OnGameWon(Playground.AIDifficulty ai, int turnTime)
	{
		if (ai == m_AvailableAI && ai < Playground.AIDifficulty.Master)
		{
			m_AvailableAI = ai + 1;
		}
		
		if (turnTime == 10)
		{
			Achievements.GrantTurnTimeAchievement(Achievements.AchievementList.TURN_TIME_10);
		}
		else if (turnTime == 6)
		{
			Achievements.GrantTurnTimeAchievement(Achievements.AchievementList.TURN_TIME_06);
		}
		else if (turnTime == 4)
		{
			Achievements.GrantTurnTimeAchievement(Achievements.AchievementList.TURN_TIME_04);
		}
		
		int index = Array.IndexOf(ms_TurnTimes, turnTime);
		if (turnTime == m_AvailableTurnTime && index + 1 < ms_TurnTimes.Length)
		{
			m_AvailableTurnTime = ms_TurnTimes[index + 1];
		}
	}
}
