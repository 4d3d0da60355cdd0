/// <summary>
/// Two device kinds, with Keyboard as the zero default.
/// </summary>
public enum GI_ControllerDevice
{
	Keyboard,
	Joystick
}
