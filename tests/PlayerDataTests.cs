/*
 * Checks the player's stored progress: achievements granted once with their points, rank from
 * score, counting of the win streak, and unlocks of AI level and turn time after wins.
 */
using Xunit;

namespace Tests
{
	public class PlayerDataTests
	{
		[Fact]
		public void AnAchievementIsGrantedOnceAndItsPointsCountTowardsTheRank()
		{
			// The static Achievements calls change the score of PlayerData.Instance, so the test
			// installs its own.
			PlayerData data = PlayerData.Instance = new PlayerData();
			data.AddScore(800);
			Achievements.OnFieldSet();
			Achievements.OnFieldSet();
			// First Move's 250 points once, then Apprentice's 1000 at the next rank check
			Assert.Equal(1050UL, data.Score);
			Achievements.GrantTurnTimeAchievement(Achievements.AchievementList.TURN_TIME_10);
			// The turn-time achievement adds 2500, and a further 1000 is expected; the resulting
			// score maps to Apprentice.
			Assert.Equal(1050UL + 2500 + 1000, data.Score);
			Assert.Equal(ComputeResults.PlayerRank.Apprentice, ComputeResults.RankFromPoints(data.Score));
		}

		[Fact]
		public void TheWinStreakGrowsAndEnds()
		{
			PlayerData data = new PlayerData();
			// Two wins make a streak of 2; OnGameNotWon and a loss each reset it, while GamesWon
			// keeps counting all three wins.
			data.IncGamesWon();
			Assert.Equal(2, data.IncGamesWon());
			Assert.Equal(2, data.WinsInARow);
			data.OnGameNotWon();
			Assert.Equal(0, data.WinsInARow);
			data.IncGamesWon();
			data.IncGamesLost();
			Assert.Equal(0, data.WinsInARow);
			Assert.Equal(3, data.GamesWon);
		}

		[Fact]
		public void AWinUnlocksTheNextAILevelAndTurnTime()
		{
			PlayerData data = PlayerData.Instance = new PlayerData();
			// Easy at 30 seconds unlocks Normal and 10 seconds; Normal at 10 unlocks Hard and 6.
			data.OnGameWon(Playground.AIDifficulty.Easy, 30);
			Assert.Equal(Playground.AIDifficulty.Normal, data.AvailableAI);
			Assert.Equal(10, data.AvailableTurnTime);
			data.OnGameWon(Playground.AIDifficulty.Normal, 10);
			Assert.Equal(Playground.AIDifficulty.Hard, data.AvailableAI);
			Assert.Equal(6, data.AvailableTurnTime);
			// False here shows that the win at 10 seconds already granted this achievement.
			Assert.False(data.GrantAchievement(Achievements.AchievementList.TURN_TIME_10, 0));
			data.OnGameWon(Playground.AIDifficulty.Hard, 6);
			data.OnGameWon(Playground.AIDifficulty.Master, 4);
			// Master and 4 seconds stay the limits after further wins.
			data.OnGameWon(Playground.AIDifficulty.Master, 4);
			Assert.Equal(Playground.AIDifficulty.Master, data.AvailableAI);
			Assert.Equal(4, data.AvailableTurnTime);
			Assert.False(data.GrantAchievement(Achievements.AchievementList.TURN_TIME_04, 0));
		}
	}
}
