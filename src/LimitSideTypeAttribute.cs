using UnityEngine;

/// <summary>
/// The side types a SideType field may be set to in the inspector.
/// </summary>
public class LimitSideTypeAttribute : PropertyAttribute
{
	public SideType[] allowed;

	public LimitSideTypeAttribute(params SideType[] allowed_)
	{
		allowed = allowed_;
	}
}
