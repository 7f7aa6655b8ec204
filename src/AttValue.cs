using System;

[Serializable]
public struct AttValue // attribute value - used in CardInstance
{
	/// <summary>
	/// A zeroed struct holds HEALTH with value 0, because HEALTH is 0 rather than NONE.
	/// </summary>
	public AttType attType;
	public int value;
}
