/*
 * Defines the achievement table and the checks that award its entries after a stone is placed, at
 * the end of a game and for turn times. Every grant goes through GrantAchievement. It builds the
 * AllAchievements array lazily and asks PlayerData to record the ID with its points. It raises
 * AchievementGranted only when PlayerData returns true, then forwards the ID to the platform
 * interface if the entry has a nonzero platform ID. Tier thresholds are tested with separate ifs,
 * so a high count re-grants every lower tier on each call. Rank achievements follow
 * PlayerData.Score through CheckForNewRank.
 */
using UnityEngine;
using _4Wins;

public static class Achievements
{
	/// <summary>
	/// Values double as indices into AllAchievements, so COUNT must stay last, since its value
	/// sizes the array. A new entry also needs a matching Init call in InitAchievements, or its
	/// slot keeps default fields: zero points, zero platform ID and null names.
	/// </summary>
	public enum AchievementList
	{
		FIRST_MOVE,

		BAD_ROUND,
		LUCKY_EASY_WINNER,
		LUCKY_MEDIUM_WINNER,
		LUCKY_HARD_WINNER,
		LUCKY_MASTER_WINNER,
		TURN_TIME_10,
		TURN_TIME_06,
		TURN_TIME_04,
		APPRENTICE,
		ADEPT,
		EXPERT,
		MASTER,
		GODLIKE,
		PLAYED_1_HOUR,
		PLAYED_10_HOURS,
		PLAYED_30_HOURS,
		PLAYED_80_HOURS,
		WINS_20,
		WINS_100,
		WINS_500,
		WINS_1000,
		WINS_IN_A_ROW_4,
		WINS_IN_A_ROW_10,
		WINS_IN_A_ROW_25,
		WIN_LAYER_ROW,
		WIN_VERTICAL_ROW,
		WIN_HORIZONTAL_ROW,
		WIN_DIAGONAL_2D_ROW,
		WIN_DIAGONAL_3D_ROW,
		PLACED_100_SPHERES,
		PLACED_1000_SPHERES,
		PLACED_10000_SPHERES,
		PLACED_100000_SPHERES,
		FIRST_ONLINE_GAME,

		COUNT
	}
	
	/// <summary>
	/// A mutable value type stored directly in the array, so changes must go through the array slot
	/// or a ref, never a copied local.
	/// </summary>
	internal struct Achievement
	{
		internal AchievementList ID;
		internal int Points;
		internal int OpenFeintID;
		internal string GameCenterName;
		internal string DisplayName;
		
		/// <summary>
		/// Called on array elements, so the assignments land in the stored struct rather than in a
		/// copy.
		/// </summary>
		internal void Init(AchievementList id,
		                   int pts,
		                   int of_id,
		                   string gc_name,
		                   string displayName)
		{
			ID = id;
			Points = pts;
			OpenFeintID = of_id;
			GameCenterName = gc_name;
			DisplayName = displayName;
		}
	}
	
	/// <summary>
	/// Handlers get a reference to the array slot itself, so anything a handler changes persists in
	/// AllAchievements.
	/// </summary>
	internal delegate void AchievementHandler(ref Achievement achievement);
	
	internal static event AchievementHandler AchievementGranted;
	
	/// <summary>
	/// The null check matters because invoking an event with no subscribers would throw a
	/// NullReferenceException.
	/// </summary>
	private static void OnAchievementGranted(ref Achievement achievement)
	{
		if (AchievementGranted != null)
		{
			AchievementGranted(ref achievement);
		}
	}

	internal static void Cheat()
	{
	}
	
	/// <summary>
	/// After the grant, rank thresholds are checked again against the current PlayerData.Score.
	/// </summary>
	internal static void GrantTurnTimeAchievement(AchievementList achievement)
	{
		GrantAchievement(achievement);
		CheckForNewRank();
	}
	
	private static void GrantAchievement(AchievementList id)
	{
		// The table is built lazily, so it must exist before the lookup below indexes it by the
		// enum value.
		InitAchievements();
		
		// PlayerData's return value decides whether this grant counts as new; only a true result
		// logs and raises the event.
		if (PlayerData.Instance.GrantAchievement(id, AllAchievements[(int)id].Points))
		{
			Debug.Log("New achievement! " + id);
			OnAchievementGranted(ref AllAchievements[(int)id]);
		}
		
		// This runs even when PlayerData reports nothing new, so the platform call repeats for
		// achievements already held.
		GrantAchievementPlatform((int)id);
	}
	
	/// <summary>
	/// Entries with platform ID 0 are skipped; every entry set in InitAchievements has a nonzero
	/// ID.
	/// </summary>
	private static void GrantAchievementPlatform(int id)
	{
		if (AllAchievements[id].OpenFeintID != 0)
		{
			OpenFeintInterface.Instance.GrantAchievement(AllAchievements[id].OpenFeintID);
		}
	}
	
	/// <summary>
	/// Null until the first grant, then filled once by InitAchievements and only read afterwards;
	/// its length equals COUNT.
	/// </summary>
	private static Achievement[] AllAchievements;
	
	private static void InitAchievements()
	{
		// Later calls return here, so the table is built only once.
		if (AllAchievements != null)
		{
			return;
		}
		
		// Each Init call below writes to the slot of its own enum value, so the order of the calls
		// doesn't matter. The arguments are ID, points, platform ID, platform name and display
		// name.
		AllAchievements = new Achievement[(int)AchievementList.COUNT];
		
		// FIRST MOVE
		AllAchievements[(int)AchievementList.FIRST_MOVE].Init
		    (AchievementList.FIRST_MOVE,
             250,
		  		1612062,
		  		"FirstMove",
		  		"First Move");
		
		// BAD ROUND
		AllAchievements[(int)AchievementList.BAD_ROUND].Init
			(AchievementList.BAD_ROUND,
             250,
		   		1612082,
		  		"BadRound",
		  		"Bad Round");
		
		// LUCKY EASY WINNER
		AllAchievements[(int)AchievementList.LUCKY_EASY_WINNER].Init
			(AchievementList.LUCKY_EASY_WINNER,
		   		500,
		  		1612782,
		  		"LuckyEasyWinner",
		  		"Lucky Easy Winner");
		
		// LUCKY MEDIUM WINNER
		AllAchievements[(int)AchievementList.LUCKY_MEDIUM_WINNER].Init
			(AchievementList.LUCKY_MEDIUM_WINNER,
		   		500,
		  		1612792,
		  		"LuckyMediumWinner",
		  		"Lucky Medium Winner");
		
		// LUCKY HARD WINNER
		AllAchievements[(int)AchievementList.LUCKY_HARD_WINNER].Init
			(AchievementList.LUCKY_HARD_WINNER,
		   		750,
		  		1612802,
		  		"LuckyHardWinner",
		  		"Lucky Hard Winner");
		
		// LUCKY MASTER WINNER
		AllAchievements[(int)AchievementList.LUCKY_MASTER_WINNER].Init
			(AchievementList.LUCKY_MASTER_WINNER,
		    	1000,
		   		1696922,
		  		"LuckyMasterWinner",
		  		"Lucky Master Winner");

		// TURN TIME FAST
		AllAchievements[(int)AchievementList.TURN_TIME_10].Init
			(AchievementList.TURN_TIME_10,
		     	2500,
		  		1696932,
		  		"Turntime10",
		  		"Turntime 10");

		// TURN TIME QUICK
		AllAchievements[(int)AchievementList.TURN_TIME_06].Init
			(AchievementList.TURN_TIME_06,
		     	5000,
		  		1696942,
		  		"Turntime06",
		  		"Turntime 6");

		// TURN TIME FASTEST
		AllAchievements[(int)AchievementList.TURN_TIME_04].Init
			(AchievementList.TURN_TIME_04,
		     	7500,
		  		1696952,
		  		"Turntime04",
		  		"Turntime 4");

		// APPRENTICE
		AllAchievements[(int)AchievementList.APPRENTICE].Init
			(AchievementList.APPRENTICE,
		     	1000,
		  		1705052,
		  		"Apprentice",
		  		"Apprentice");
		
		// ADEPT
		AllAchievements[(int)AchievementList.ADEPT].Init
			(AchievementList.ADEPT,
		     	10000,
		  		1705062,
		  		"Adept",
		  		"Adept");
		
		// EXPERT
		AllAchievements[(int)AchievementList.EXPERT].Init
			(AchievementList.EXPERT,
		     	40000,
		  		1705072,
		  		"Expert",
		  		"Expert");
		
		// MASTER
		AllAchievements[(int)AchievementList.MASTER].Init
			(AchievementList.MASTER,
		     	100000,
		  		1705082,
		  		"Master",
		  		"Master");
		
		// GODLIKE
		AllAchievements[(int)AchievementList.GODLIKE].Init
			(AchievementList.GODLIKE,
		     	250000,
		  		1705092,
		  		"Godlike",
		  		"Godlike");

		// PLAYED_1_HOUR
		AllAchievements[(int)AchievementList.PLAYED_1_HOUR].Init
			(AchievementList.PLAYED_1_HOUR,
		         1000,
		  		1705102,
		  		"1hour",
		  		"1 Hour");

		// PLAYED_10_HOURS
		AllAchievements[(int)AchievementList.PLAYED_10_HOURS].Init
			(AchievementList.PLAYED_10_HOURS,
		         10000,
		  		1705112,
		  		"10hours",
		  		"10 Hours");

		// PLAYED_30_HOURS
		AllAchievements[(int)AchievementList.PLAYED_30_HOURS].Init
			(AchievementList.PLAYED_30_HOURS,
		         30000,
		  		1705122,
		  		"30hours",
		  		"30 Hours");

		// PLAYED_80_HOURS
		AllAchievements[(int)AchievementList.PLAYED_80_HOURS].Init
			(AchievementList.PLAYED_80_HOURS,
		         50000,
		  		1705132,
		  		"80hours",
		  		"80 Hours");

		// WINS_20 
		AllAchievements[(int)AchievementList.WINS_20].Init
			(AchievementList.WINS_20,
		         1000,
		  		1705142,
		  		"20wins",
		  		"20 Wins");

		// WINS_100
		AllAchievements[(int)AchievementList.WINS_100].Init
			(AchievementList.WINS_100,
		         10000,
		  		1705152,
		  		"100wins",
		  		"100 Wins");

		// WINS_500
		AllAchievements[(int)AchievementList.WINS_500].Init
			(AchievementList.WINS_500,
		         50000,
		  		1705162,
		  		"500wins",
		  		"500 Wins");

		// WINS_1000
		AllAchievements[(int)AchievementList.WINS_1000].Init
			(AchievementList.WINS_1000,
		         100000,
		  		1705172,
		  		"1000wins",
		  		"1000 Wins");

		// WINS_IN_A_ROW_4
		AllAchievements[(int)AchievementList.WINS_IN_A_ROW_4].Init
			(AchievementList.WINS_IN_A_ROW_4,
		         1000,
		  		1705182,
		  		"4winsarow",
		  		"4 Wins in a row");

		// WINS_IN_A_ROW_10
		AllAchievements[(int)AchievementList.WINS_IN_A_ROW_10].Init
			(AchievementList.WINS_IN_A_ROW_10,
		         5000,
		  		1705192,
		  		"10winsarow",
		  		"10 Wins in a row");

		// WINS_IN_A_ROW_25
		AllAchievements[(int)AchievementList.WINS_IN_A_ROW_25].Init
			(AchievementList.WINS_IN_A_ROW_25,
		         10000,
		  		1705202,
		  		"25winsarow",
		  		"25 Wins in a row");

		// LAYER WINNER
		AllAchievements[(int)AchievementList.WIN_LAYER_ROW].Init
			(AchievementList.WIN_LAYER_ROW,
		     	500,
		  		1696962,
		  		"LayerWinner",
		  		"Layer Winner");

		// VERTICAL WINNER
		AllAchievements[(int)AchievementList.WIN_VERTICAL_ROW].Init
			(AchievementList.WIN_VERTICAL_ROW,
		     	500,
		  		1613322,
		  		"VerticalWinner",
		  		"Vertical Winner");

		// HORIZONTAL WINNER
		AllAchievements[(int)AchievementList.WIN_HORIZONTAL_ROW].Init
			(AchievementList.WIN_HORIZONTAL_ROW,
		     	500,
		  		1613332,
		  		"HorizontalWinner",
		  		"Horizontal Winner");

		// DIAGONAL 2D WINNER
		AllAchievements[(int)AchievementList.WIN_DIAGONAL_2D_ROW].Init
			(AchievementList.WIN_DIAGONAL_2D_ROW,
		     	500,
		  		1613342,
		  		"DiagonalWinner",
		  		"Diagonal Winner");

		// DIAGONAL 3D WINNER
		AllAchievements[(int)AchievementList.WIN_DIAGONAL_3D_ROW].Init
			(AchievementList.WIN_DIAGONAL_3D_ROW,
		     	500,
		  		1613352,
		  		"3dWinner",
		  		"3D Winner");

		// 100 SPHERES
		AllAchievements[(int)AchievementList.PLACED_100_SPHERES].Init
			(AchievementList.PLACED_100_SPHERES,
		     	500,
		  		1620672,
		  		"100gems",
		  		"100 Gems");
		
		// 1000 SPHERES
		AllAchievements[(int)AchievementList.PLACED_1000_SPHERES].Init
			(AchievementList.PLACED_1000_SPHERES,
		     	1000,
		  		1620682,
		  		"1000gems",
		  		"1000 Gems");

		// 10000 SPHERES
		AllAchievements[(int)AchievementList.PLACED_10000_SPHERES].Init
			(AchievementList.PLACED_10000_SPHERES,
		     	5000,
		  		1620692,
		  		"10000gems",
		  		"10000 Gems");

		// 100000 SPHERES
		AllAchievements[(int)AchievementList.PLACED_100000_SPHERES].Init
			(AchievementList.PLACED_100000_SPHERES,
		         15000,
		  		1620702,
		  		"100000gems",
		  		"100000 Gems");

		// FIRST ONLINE GAME
		AllAchievements[(int)AchievementList.FIRST_ONLINE_GAME].Init
			(AchievementList.FIRST_ONLINE_GAME,
		         500,
		  		1705212,
		  		"FirstOnlineGame",
		  		"First Online Game");
	}
	
	/// <summary>
	/// Increments the stone count kept by PlayerData and uses the returned total. FIRST_MOVE is
	/// granted on every call, plus each sphere tier reached. Example: a total of 1500 grants
	/// FIRST_MOVE, PLACED_100_SPHERES and PLACED_1000_SPHERES.
	/// </summary>
	internal static void OnFieldSet()
	{
		int count = PlayerData.Instance.IncStonesPlaced();
		GrantAchievement(AchievementList.FIRST_MOVE);
		
		if (count >= 100)
		{
			GrantAchievement(AchievementList.PLACED_100_SPHERES);
		}
		if (count >= 1000)
		{
			GrantAchievement(AchievementList.PLACED_1000_SPHERES);
		}
		if (count >= 10000)
		{
			GrantAchievement(AchievementList.PLACED_10000_SPHERES);
		}
		if (count >= 100000)
		{
			GrantAchievement(AchievementList.PLACED_100000_SPHERES);
		}
	}
	
	/// <summary>
	/// Unlike GrantTurnTimeAchievement, this doesn't run the rank check.
	/// </summary>
	internal static void GrantFirstOnlineGame()
	{
		GrantAchievement(AchievementList.FIRST_ONLINE_GAME);
	}
	
	/// <summary>
	/// End-of-game pass in this order: play time tiers, then either the win achievements or
	/// BAD_ROUND, then win-streak tiers, and rank achievements last. Any result where winner.ID
	/// differs from localPlayer.ID takes the BAD_ROUND branch.
	/// </summary>
	internal static void CheckForAchievements(Playground playground, Player winner, Player localPlayer, Player other)
	{
		double gameSeconds = playground.GameTime.TotalSeconds;
		// Game time is rounded to whole seconds before it is added; AddPlayTime returns the new
		// total in seconds. Example: 3599.6 seconds rounds to 3600.
		int totalPlayTime = PlayerData.Instance.AddPlayTime(Mathf.RoundToInt((float)gameSeconds));
		
		// The tests are strict greater-than, so exactly 3600 seconds doesn't yet earn the first
		// tier. The thresholds are 3600, 36000, 108000 and 288000 seconds.
		if (totalPlayTime > (60 * 60))
		{
			GrantAchievement(AchievementList.PLAYED_1_HOUR);
		}
		
		if (totalPlayTime > (60 * 60 * 10))
		{
			GrantAchievement(AchievementList.PLAYED_10_HOURS);
		}
		
		if (totalPlayTime > (60 * 60 * 30))
		{
			GrantAchievement(AchievementList.PLAYED_30_HOURS);
		}
		
		if (totalPlayTime > (60 * 60 * 80))
		{
			GrantAchievement(AchievementList.PLAYED_80_HOURS);
		}
		
		if (winner.ID == localPlayer.ID)
		{
			// Difficulty achievements apply only against a non-human opponent; an AISetting
			// outside the four cases grants nothing.
			if (!other.IsHuman)
			{
				switch (playground.AISetting)
				{
				case Playground.AIDifficulty.Easy: GrantAchievement(AchievementList.LUCKY_EASY_WINNER); break;
				case Playground.AIDifficulty.Normal:  GrantAchievement(AchievementList.LUCKY_MEDIUM_WINNER);break;
				case Playground.AIDifficulty.Hard: GrantAchievement(AchievementList.LUCKY_HARD_WINNER); break;
				case Playground.AIDifficulty.Master: GrantAchievement(AchievementList.LUCKY_MASTER_WINNER); break;
				}
			}
			
			// The win counter is incremented only on a local win, and the returned total drives
			// the win tiers.
			int wins = PlayerData.Instance.IncGamesWon();
			if (wins >= 20) { GrantAchievement(AchievementList.WINS_20); }
			if (wins >= 100) { GrantAchievement(AchievementList.WINS_100); }
			if (wins >= 500) { GrantAchievement(AchievementList.WINS_500); }
			if (wins >= 1000) { GrantAchievement(AchievementList.WINS_1000); }
			
			IPlayField playfield = playground.Playfield;
			Line[] lines = playfield.Lines;
			Line winningLine = null;
			
			// Takes the first line that reports a win and grants each orientation that line
			// reports, then stops; later winning lines are ignored.
			foreach (Line line in lines)
			{
				if (line.IsWinningLine())
				{
					winningLine = line;
					if (line.IsHorizontal()) { GrantAchievement(AchievementList.WIN_HORIZONTAL_ROW); }
					if (line.IsVertical()) { GrantAchievement(AchievementList.WIN_VERTICAL_ROW); }
					if (line.IsDiagonal2D()) { GrantAchievement(AchievementList.WIN_DIAGONAL_2D_ROW); }
					if (line.IsDiagonal3D()) { GrantAchievement(AchievementList.WIN_DIAGONAL_3D_ROW); }
					break;
				}
			}
			
			// A layer win needs every stone of the winner's colour on the same layer as the
			// winning line, as IsOnSameLayer decides. Lines reported as 3D diagonals are excluded,
			// as is the case where no winning line was found.
			if (winningLine != null && !winningLine.IsDiagonal3D())
			{
				// Any winner ID other than Players.Player1 maps to FieldState.Player2.
				FieldState winnerState = (winner.ID == Players.Player1)
					? FieldState.Player1 : FieldState.Player2;
				
				PlayFieldCoordinates coords = new PlayFieldCoordinates();
				int stonesOffLayer = 0;
				
				// Scans all Size³ cells; for example, Size 4 means 64 lookups. The single coords
				// value is reused, with each loop overwriting its own axis before the inner loops
				// run.
				for (int x = 0; x < playfield.Size; ++x)
				{
					coords.X = x;
					
					for (int y = 0; y < playfield.Size; ++y)
					{
						coords.Y = y;
						
						for (int z = 0; z < playfield.Size; ++z)
						{
							coords.Z = z;
							
							if (playfield.GetField(coords) == winnerState &&
							    !winningLine.IsOnSameLayer(coords))
							{
								++stonesOffLayer;
							}
						}
					}
				}
				
				if (stonesOffLayer == 0)
				{
					GrantAchievement(AchievementList.WIN_LAYER_ROW);
				}
			}
		}
		else
		{
			// Every game the local player doesn't win lands here, whether the opponent is human or
			// AI.
			GrantAchievement(AchievementList.BAD_ROUND);
		}
		
		// This method never updates WinsInARow, so the streak tiers see whatever value PlayerData
		// holds at this point.
		int winrow = PlayerData.Instance.WinsInARow;
		
		if (winrow >= 4) { GrantAchievement(AchievementList.WINS_IN_A_ROW_4); }
		if (winrow >= 10) { GrantAchievement(AchievementList.WINS_IN_A_ROW_10); }
		if (winrow >= 25) { GrantAchievement(AchievementList.WINS_IN_A_ROW_25); }

		// Rank achievements are checked after every other grant in this pass.
		CheckForNewRank();
	}

	/// <summary>
	/// Compares the stored score with each rank threshold and grants every rank reached. Example: a
	/// score of 50000 grants APPRENTICE, ADEPT and EXPERT, but not MASTER at 200000.
	/// </summary>
	private static void CheckForNewRank()
	{
		ulong score = PlayerData.Instance.Score;
		
		if (score >= (ulong)ComputeResults.PointsPerRank.Apprentice)  { GrantAchievement(AchievementList.APPRENTICE); }
		if (score >= (ulong)ComputeResults.PointsPerRank.Adept)       { GrantAchievement(AchievementList.ADEPT); }
		if (score >= (ulong)ComputeResults.PointsPerRank.Expert)      { GrantAchievement(AchievementList.EXPERT); }
		if (score >= (ulong)ComputeResults.PointsPerRank.Master)      { GrantAchievement(AchievementList.MASTER); }
		if (score >= (ulong)ComputeResults.PointsPerRank.Godlike) { GrantAchievement(AchievementList.GODLIKE); }
	}
}
