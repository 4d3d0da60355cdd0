using System.Collections.Generic;

public enum GI_PlayerProfile_Difficulty
{
	Easy,
	Medium,
	Hard
}

/// <summary>
/// A player's saved state: one file per profile, written by GI_GameManager.
/// </summary>
[System.Serializable]
public class GI_PlayerProfile
{
	public string FileName;
	public string Name = "Player";
	public GI_PlayerProfile_Difficulty Difficulty = GI_PlayerProfile_Difficulty.Medium;
	public int XP;
	public int CarIndex;

	public int SeasonCount, GoldSeasons, SilverSeasons, BronzeSeasons;
	public int TournamentCount, GoldTournaments, SilverTournaments, BronzeTournaments;
	public int RaceCount, GoldRaces, SilverRaces, BronzeRaces;

	// Season progress: the tournament being played, the placing of each of its stages raced so far
	// (so the next stage is StagePlacings.Count) and each finished tournament's placing in season order.
	public int CurrentTournament;
	public List<int> StagePlacings = new List<int>();
	public List<int> TournamentPlacings = new List<int>();
}
