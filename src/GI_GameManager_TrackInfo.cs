/// <summary>
/// One stage of a tournament: the track's scene and the name of its race photo texture.
/// </summary>
[System.Serializable]
public class GI_GameManager_TrackInfo
{
	public string SceneName;
	public string RacePhotoName;
}
