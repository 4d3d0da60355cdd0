/// <summary>
/// Stretch or Offset; the quick race GUI manager is set to Offset.
/// </summary>
public enum GI_GUIResultsFitMode
{
	Stretch,
	Offset
}
