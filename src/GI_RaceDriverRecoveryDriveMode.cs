/// <summary>
/// Forward, the zero default, or Reverse.
/// </summary>
public enum GI_RaceDriverRecoveryDriveMode
{
	Forward,
	Reverse
}
