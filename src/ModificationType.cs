/// <summary>
/// Kinds of value change; NONE is -1, so VALUE_DELTA is zero and the default.
/// </summary>
public enum ModificationType
{
	NONE = -1,
	VALUE_DELTA,
	MAX_VALUE_DELTA,
	RESET,
	RESET_MAX,
	VALUE_DELTA_NOBOUND,
	VALUE_AND_MAX_DELTA
}
