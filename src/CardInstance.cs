/// <summary>
/// A card of an asset in one battle. slotId is its place in the deck; summoned and drawn-in cards
/// get ids from DeckCard's reserved offsets. m_turnEnterIngame is the side's turn it entered play,
/// -1 while it is not in play.
/// </summary>
public class CardInstance : EntityInstance
{
	public CardAsset asset;
	public int slotId;
	public int m_turnEnterIngame = -1;

	public CardInstance(SideLogic sideLogic_)
		: base(sideLogic_, PlayableType.CARD)
	{
	}

	protected override void CopySimTo(EntityInstance copy)
	{
		base.CopySimTo(copy);
		CardInstance cc = copy as CardInstance;
		cc.playableType = playableType;
		cc.asset = asset;
		cc.slotId = slotId;
		cc.m_turnEnterIngame = m_turnEnterIngame;
	}

	public override EntityInstance CloneSim()
	{
		CardInstance copy = new CardInstance(sideLogic);
		CopySimTo(copy);
		return copy;
	}

	public override string GetID()
	{
		return asset.name;
	}

	public override string GetDisplayName()
	{
		return asset.displayName;
	}

	public bool WasSummoned()
	{
		return slotId >= DeckCard.SLOTID_OFFSET_SUMMON_CARD && slotId < DeckCard.SLOTID_OFFSET_GETINHAND_CARD;
	}

	public bool WasSpawnedThisTurn()
	{
		return m_turnEnterIngame >= 0 && sideLogic != null && m_turnEnterIngame == sideLogic.CurrentTurn;
	}

	public bool HasAnyManualSelection()
	{
		return asset.HasAnyManualSelection();
	}

	public override bool IsImmortal()
	{
		CardEncounterAsset encounter = asset as CardEncounterAsset;
		return encounter != null && encounter.isIndestructible;
	}

	/// <summary>
	/// Alive until destroyed or, unless immortal, until its life attribute (health, charges) runs
	/// out.
	/// </summary>
	public override bool IsAlive()
	{
		if (!base.IsAlive())
		{
			return false;
		}
		AttributeInstance life = FindAttribute(asset.GetLifeAtt());
		return IsImmortal() || life == null || !life.AtLimit();
	}

	/// <summary>
	/// An ally in play that is alive, not stunned and has attack.
	/// </summary>
	public override bool CanAttack(bool bInGameplay, bool bOnlyUsingAbility)
	{
		if (asset.cardType != CardType.ALLY || !IsAlive())
		{
			return false;
		}
		if (bInGameplay && (sideLogic == null || !sideLogic.ingame.Contains(this)))
		{
			return false;
		}
		return !HasPositiveAttribute(AttType.STUN_TTL) && HasPositiveAttribute(AttType.ATTACK);
	}

	/// <summary>
	/// ATTACK_AND_HEALTH changes both. Health damage is taken first from armor, which it uses up.
	/// </summary>
	public override void AddAttrModfication(AttType attType, object cause, CardAction cardAction, TimeScope timeScope, ModificationType modType, float parameter)
	{
		if (attType == AttType.ATTACK_AND_HEALTH)
		{
			base.AddAttrModfication(AttType.ATTACK, cause, cardAction, timeScope, modType, parameter);
			base.AddAttrModfication(AttType.HEALTH, cause, cardAction, timeScope, modType, parameter);
			return;
		}
		AttributeInstance armor = FindAttribute(AttType.ARMOR);
		if (attType == AttType.HEALTH && modType == ModificationType.VALUE_DELTA && parameter < 0 && armor != null && armor.Value > 0)
		{
			int absorbed = UnityEngine.Mathf.Min(armor.Value, UnityEngine.Mathf.RoundToInt(-parameter));
			armor.AddAttrModfication(cause, cardAction, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -absorbed);
			parameter += absorbed;
			if (parameter >= 0)
			{
				return;
			}
		}
		base.AddAttrModfication(attType, cause, cardAction, timeScope, modType, parameter);
	}
}
