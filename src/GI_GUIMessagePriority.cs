/// <summary>
/// Two priorities, with Normal as the zero default.
/// </summary>
public enum GI_GUIMessagePriority
{
	Normal,
	High
}
