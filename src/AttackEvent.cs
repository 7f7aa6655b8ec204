/*
 * Represents a queued attack of one entity on another and records both sides' ATTACK values when
 * it is created. The queue checks IsValid when the event is added and while the queue waits. It
 * calls OnEnqueue once the event is added and IsValidAtPlay when the event is taken out.
 */
using UnityEngine;

public class AttackEvent : PlayerActionEvent
{
    public float damageAttacker;
    public float damageDefender;
    public EntityInstance attacker;
    public EntityInstance defender;

    public AttackEvent(EntityInstance attacker_, EntityInstance defender_)
        :base(Type.ATTACK_EVENT)
    {
        attacker = attacker_;
        AttributeInstance attackerAtt = attacker_.FindAttribute(AttType.ATTACK);
        // A missing ATTACK attribute counts as 0 damage. The value is copied here, so later
        // attribute changes do not alter this event.
        damageAttacker = (attackerAtt == null) ? 0 : attackerAtt.Value;
        defender = defender_;
        AttributeInstance defenderAtt = defender_.FindAttribute(AttType.ATTACK);
        damageDefender = (defenderAtt == null) ? 0 : defenderAtt.Value;
    }

    public override string ToString()
    {
        return "(AttackEvent," + attacker.GetDisplayName() + "," + defender.GetDisplayName() + ")";
    }

    private static bool IsValid(CardInstance ci)
    {
        // A card passes only if it is alive and has a side. It must also be in that side's ingame
        // list or, for a character, in the side's characters list.
        return ci.IsAlive() &&
            ci.sideLogic != null &&
            (ci.sideLogic.ingame.Contains(ci) || (ci is CharacterInstance && ci.sideLogic.characters.Contains(ci as CharacterInstance)));
    }

    public override bool IsValid(PlayerActionEventQueue owner)
    {
        // Both participants must still pass the card check, so a dead or removed defender
        // invalidates a queued attack.
        return IsValid(attacker as CardInstance) && IsValid(defender as CardInstance);
    }

    public override bool IsValidAtPlay(PlayerActionEventQueue owner)
    {
        return attacker.sideLogic.CanPlayCard(attacker as CardInstance, SideLogic.PlayCardPurpose.MANUAL_ATTACK) == SideLogic.PlayCardStatus.OK;
    }

	public override bool IsBlockedBy(PlayerActionEvent other)
	{
		bool bBase = base.IsBlockedBy(other);
		if (!bBase)
			return false;
		// The base check passes only when other has the same event type, so the cast yields an
		// AttackEvent here. Only a queued attack by the same attacker blocks this one, so
		// different attackers can each have one attack pending.
		AttackEvent otherAttack = other as AttackEvent;
		return (attacker == otherAttack.attacker);
	}

    public override bool HasSource(CardInstance cardInst)
    {
        return object.ReferenceEquals(attacker, cardInst);
    }

    /// <summary>
    /// Once the attack is in the queue, the locked state of the attacker's card widget is
    /// refreshed.
    /// </summary>
    public override void OnEnqueue()
    {
        CardInstance ci = (attacker as CardInstance);
        var cardItem = ci.sideLogic.FindCardWidget(ci);
        cardItem.RefreshLocked();
    }

    public override void OnDequeue()
    {
    }
}
