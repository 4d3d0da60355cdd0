using System.Collections.Generic;

/// <summary>
/// A tournament of the season: its name and its stages in race order.
/// </summary>
[System.Serializable]
public class GI_GameManager_Tournament
{
	public string Name;
	public List<GI_GameManager_TrackInfo> Stages = new List<GI_GameManager_TrackInfo>();
}
