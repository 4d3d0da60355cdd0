/// <summary>
/// Six trigger regions; CarBoxTrigger sends Front and Merge to RegisterFrontThreat and the rest to
/// RegisterThreat.
/// </summary>
public enum ThreatRegion
{
	Front,
	Left,
	Right,
	LongRange,
	Sphere,
	Merge
}
