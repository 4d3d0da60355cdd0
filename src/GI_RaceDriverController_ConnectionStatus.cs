/// <summary>
/// Disconnected, the zero default, or Connected.
/// </summary>
public enum GI_RaceDriverController_ConnectionStatus
{
	Disconnected,
	Connected
}
