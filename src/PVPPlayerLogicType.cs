/// <summary>
/// Two player roles coded 0 and 1; Sender is the default.
/// </summary>
public enum PVPPlayerLogicType
{
	Sender = 0,
	Receiver = 1
}
