using UnityEngine;

/// <summary>
/// Shows the player's score, rank and progress to the next rank.
/// </summary>
public class PlayerInfoBar : MonoBehaviour
{
	public UILabel ScoreLabel;
	public UILabel RankLabel;
	public UILabel ProgressLabel;
	
	internal void UpdateScoreAndRank()
	{
		ulong score = PlayerData.Instance.Score;
		ScoreLabel.text = score.ToString();
		RankLabel.text = ComputeResults.RankFromPoints(score).ToString();
		ProgressLabel.text = Mathf.RoundToInt(ComputeResults.GetPercentageToNextLevel(score) * 100) + "%";
	}
}
