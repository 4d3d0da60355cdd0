/// <summary>
/// Five race kinds, with Race as the zero default.
/// </summary>
public enum GI_GameManager_RaceType
{
	Race,
	QuickRace,
	Qualify,
	Cinematic,
	Preview
}
