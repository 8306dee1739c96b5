/*
 * Holds the rank thresholds and scoring formulas. Points map to a rank, and rank and AI difficulty
 * become multipliers. Single-player and multiplayer results turn the number of free board fields
 * into points. PointsPerRank values are ascending score thresholds, and the if-chains here depend
 * on that order.
 */
using UnityEngine;

public static class ComputeResults
{
	/// <summary>
	/// Base points added to the free-field count in each winning formula; also the flat award for a
	/// loss or a timeout.
	/// </summary>
	internal const int MINIMUM_POINTS = 10;
	
	internal enum PlayerRank
	{
		Novice = 1,
		Apprentice = 2,
		Adept = 3,
		Expert = 4,
		Master = 5,
		Godlike = 6
	}
	
	/// <summary>
	/// Checks run from the highest threshold down, so these values must stay ascending for
	/// RankFromPoints and GetPercentageToNextLevel to pick the right band.
	/// </summary>
	internal enum PointsPerRank
	{
		Novice = 0,
		Apprentice = 1000,
		Adept = 10000,
		Expert = 40000,
		Master = 200000,
		Godlike = 1000000
	}
	
	/// <summary>
	/// Returns progress through the current band as a fraction from 0 up to 1, or 1 at Godlike.
	/// Example: 25000 points lies between Adept 10000 and Expert 40000, giving 15000 / 30000 = 0.5.
	/// </summary>
	internal static float GetPercentageToNextLevel(ulong pts)
	{
		if (pts >= (ulong)PointsPerRank.Godlike)
		{
			return 1.0f;
		}
		
		ulong min, max;
		
		if (pts >= (ulong)PointsPerRank.Master)
		{
			min = (ulong)PointsPerRank.Master;
			max = (ulong)PointsPerRank.Godlike;
		}
		else if (pts >= (ulong)PointsPerRank.Expert)
		{
			min = (ulong)PointsPerRank.Expert;
			max = (ulong)PointsPerRank.Master;
		}
		else if (pts >= (ulong)PointsPerRank.Adept)
		{
			min = (ulong)PointsPerRank.Adept;
			max = (ulong)PointsPerRank.Expert;
		}
		else if (pts >= (ulong)PointsPerRank.Apprentice)
		{
			min = (ulong)PointsPerRank.Apprentice;
			max = (ulong)PointsPerRank.Adept;
		}
		else
		{
			min = (ulong)PointsPerRank.Novice;
			max = (ulong)PointsPerRank.Apprentice;
		}
		
		// Every band has max above min, so the divisor is never zero, and pts - min can't go
		// negative because pts is at least min.
		return (float)(pts - min) / (max - min);
	}

	internal static PlayerRank RankFromPoints(ulong pts)
	{
		if (pts >= (ulong)PointsPerRank.Godlike) return PlayerRank.Godlike;
		if (pts >= (ulong)PointsPerRank.Master) return PlayerRank.Master;
		if (pts >= (ulong)PointsPerRank.Expert) return PlayerRank.Expert;
		if (pts >= (ulong)PointsPerRank.Adept) return PlayerRank.Adept;
		if (pts >= (ulong)PointsPerRank.Apprentice) return PlayerRank.Apprentice;

		return PlayerRank.Novice;
	}

	/// <summary>
	/// Any value outside the six ranks falls back to 1.0.
	/// </summary>
	internal static float GetRankModifier(PlayerRank rank)
	{
		switch (rank)
		{
			case PlayerRank.Novice: return 1.0f;
			case PlayerRank.Apprentice: return 1.2f;
			case PlayerRank.Adept: return 1.4f;
			case PlayerRank.Expert: return 1.6f;
			case PlayerRank.Master: return 1.8f;
			case PlayerRank.Godlike: return 2.0f;
		}
		return 1.0f;
	}
	
	/// <summary>
	/// Any unlisted difficulty falls back to the Easy value of 4.
	/// </summary>
	private static int GetAIModifier(Playground.AIDifficulty ai)
	{
		switch (ai)
		{
		case Playground.AIDifficulty.Easy: return 4;
		case Playground.AIDifficulty.Normal: return 8;
		case Playground.AIDifficulty.Hard: return 12;
		case Playground.AIDifficulty.Master: return 16;
		}
		return 4;
		
	}

	public static int ComputeSinglePlayer(Playground pg, ulong currentPts)
	{
		int playedFields = pg.PlayedFields;
		int freeFields = pg.FieldCount - playedFields;
		int aiMod = GetAIModifier(pg.AISetting);
		// The rank comes from the points held before this game is scored.
		float rankMod = GetRankModifier(RankFromPoints(currentPts));
		// Example: 64 fields with 20 played leaves 44 free. At Hard (12) and Apprentice (1.2) that
		// gives (10 + 44) × 12 × 1.2 = 777.6, rounded to 778.
		float pts = (MINIMUM_POINTS + freeFields) * aiMod * rankMod;
		
		Debug.Log(string.Format("played = {0}, free = {1}, aiMod = {2}, rankMod = {3} => {4}",
		                        playedFields,
		                        freeFields,
		                        aiMod,
		                        rankMod,
		                        pts));
		
		return Mathf.RoundToInt(pts);
	}
	
	public static int GetSinglePlayerLoserPts()
	{
		return MINIMUM_POINTS;
	}
	
	public static int GetPointsForTimeout()
	{
		return MINIMUM_POINTS;
	}
	
	/// <summary>
	/// Novice and Apprentice share 4; an unlisted value also gives 4.
	/// </summary>
	private static int GetMultiplayerRankModifier(PlayerRank opponentRank)
	{
		switch (opponentRank)
		{
		case PlayerRank.Novice: return 4;
		case PlayerRank.Apprentice: return 4;
		case PlayerRank.Adept: return 8;
		case PlayerRank.Expert: return 10;
		case PlayerRank.Master: return 12;
		case PlayerRank.Godlike: return 14;
		}
		
		return 4;
	}
	
	/// <summary>
	/// The opponent rank is fixed at Novice with modifier 1, so winnerPts = (10 + free) * 4.
	/// </summary>
	public static void ComputeMultiPlayer(Playground pg, out int winnerPts, out int loserPts)
	{
		int playedFields = pg.PlayedFields;
		int freeFields = pg.FieldCount - playedFields;
		int bodyPoints = MINIMUM_POINTS + freeFields;
		PlayerRank opponentRank = PlayerRank.Novice;
		int opponentRankModifier = 1;
		
		winnerPts = Mathf.RoundToInt(bodyPoints * GetMultiplayerRankModifier(opponentRank) * opponentRankModifier);
		loserPts = MINIMUM_POINTS;
	}
}
