/// <summary>
/// Three audio tracks; the console's audio command prints one line per value.
/// </summary>
public enum GI_AudioTrack
{
	Music,
	Scene,
	Track1
}
