/// <summary>
/// Holds the single value Off, which is also the default.
/// </summary>
public enum GI_MirrorQuality
{
	Off
}
