/// <summary>
/// Neutral, the zero default, or Engaged.
/// </summary>
public enum GI_RaceDriverController_GearStatus
{
	Neutral,
	Engaged
}
