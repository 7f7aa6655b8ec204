/*
 * Requests the end of the turn and is always valid. Through the base type check, a second request
 * cannot be queued while one is already waiting.
 */
using UnityEngine;

public class ButtonPressEndTurn : PlayerActionEvent
{
    public ButtonPressEndTurn()
        : base(Type.PRESS_END_TURN)
    {
    }

    public override string ToString()
    {
        return "(ButtonPressEndTurn)";
    }

    public override bool IsValid(PlayerActionEventQueue owner)
    {
        return true;
    }

    public override bool IsValidAtPlay(PlayerActionEventQueue owner)
    {
        return true;
    }

	public override bool IsBlockedBy(PlayerActionEvent other)
	{
		return base.IsBlockedBy(other);
	}
}
