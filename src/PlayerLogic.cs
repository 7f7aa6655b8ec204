using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A side played by a person or a bot: its deck, characters and mana, the rules for what it may play,
/// and the moves themselves (play a card or the hero ability, attack with an ally, draw, start and
/// end a turn). Card actions go to the side's card machine.
/// </summary>
public class PlayerLogic : SideLogic
{
	[NonSerialized] public bool m_bShouldEndTurn;
	[NonSerialized] public int m_cardsDrawCount;
	[NonSerialized] public int m_cardsStartGameDrawCount;
	[NonSerialized] private int m_cardsPlayedThisTurn;

	/// <summary>
	/// Builds the characters, the mana and the deck (shuffled if asked and the game shuffles;
	/// prioritize then puts the cheaper cards on top), then adds the starting cards.
	/// </summary>
	protected void InitWithDeck(Deck deckAsset, bool showNoOfCardsInDeck, bool shuffle = false, StartGameWithCardsRule initialCards = null, bool prioritize = false)
	{
		CardGameAsset rules = CardGameLogic.Instance.CardGameAsset;
		deckData = deckAsset;
		m_ShowNoOfCardsAvailableInDeck = showNoOfCardsInDeck;
		m_MaxInGameCards = rules.playerInGameMaxCardCount;
		m_MaxInGameEncounterCards = rules.playerInGameEncountersMaxCardCount;
		m_MaxInHandCards = rules.playerMaxInHandCards;
		m_cardsPlayPerTurn = rules.playerTurnPlayCardsCount;
		m_cardsStartGameDrawCount = IsFirst ? rules.playerCardsStartGameDrawCountFirst : rules.playerCardsStartGameDrawCountSecond;
		m_cardsDrawCount = m_cardsStartGameDrawCount;
		m_cardsPlayedThisTurn = 0;
		m_bShouldEndTurn = false;

		deckAsset.characters.ForEach(c => characters.Add(c.CreateInstance(this, -1) as CharacterInstance));
		m_SideInst = new SideInstance(this);

		CardDeckSimple cards = new CardDeckSimple(this);
		deck = new DeckEntity(this, cards);
		for (int i = 0; i < deckAsset.deckCards.Count; i++)
		{
			deck.Add(deckAsset.deckCards[i].card.CreateInstance(this, i));
		}
		if (shuffle && rules.shuffleDecksAtStart)
		{
			deck.Shuffle();
		}
		if (prioritize)
		{
			// The top of the deck is the end of the list.
			cards.cards = cards.cards.OrderByDescending(c => c.asset.cost).ToList();
			deck.Refresh();
		}

		AddInitialCards(initialCards);
	}

	public override bool IsAlive()
	{
		return IsAnyCharacterAlive();
	}

	private int Mana
	{
		get { return m_SideInst.FindAttribute(AttType.MANA).Value; }
	}

	/// <summary>
	/// Allies in play (or asked for an attack) must be unstunned, have attack and pay their attack
	/// costs; hand cards need mana and a free play this turn; the hero ability needs mana and must
	/// not be stunned (it is used once a turn). Then every card action must allow it.
	/// </summary>
	public override PlayCardStatus CanPlayCard(CardInstance cardInst, PlayCardPurpose purpose = PlayCardPurpose.GENERIC)
	{
		PlayCardStatus status = base.CanPlayCard(cardInst, purpose);
		if (status != PlayCardStatus.OK)
		{
			return status;
		}

		if (purpose == PlayCardPurpose.MANUAL_ATTACK || (purpose == PlayCardPurpose.GENERIC && (ingame.Contains(cardInst) || ingameEnc.Contains(cardInst))))
		{
			if (cardInst.asset.cardType != CardType.ALLY)
			{
				return PlayCardStatus.NOT_ALLOWED_BY_ACTIONS;
			}
			if (cardInst.HasPositiveAttribute(AttType.STUN_TTL))
			{
				return PlayCardStatus.STUNNED;
			}
			if (!cardInst.HasPositiveAttribute(AttType.ATTACK))
			{
				return PlayCardStatus.ALLY_ATTACK_ZERO;
			}
			if (!cardInst.CanPayCost(ActionCostPoint.ATTACK))
			{
				return PlayCardStatus.CARD_ACTION_NOT_ENOUGH_ATTRIBUTES;
			}
		}
		else if (purpose == PlayCardPurpose.GENERIC)
		{
			if (cardInst.asset.cardType == CardType.ABILITY)
			{
				if (cardInst.HasPositiveAttribute(AttType.STUN_TTL))
				{
					return PlayCardStatus.STUNNED;
				}
			}
			else if (m_cardsPlayPerTurn > 0 && m_cardsPlayedThisTurn >= m_cardsPlayPerTurn)
			{
				return PlayCardStatus.NOT_ALLOWED_BY_ACTIONS;
			}
			if (Mana < cardInst.asset.cost)
			{
				return PlayCardStatus.NO_MANA;
			}
		}

		foreach (CardAction action in cardInst.asset.Actions)
		{
			CardAction actual = action.GetActualAction(cardInst);
			status = actual == null ? PlayCardStatus.OK : actual.CanPlayAction(this, cardInst, purpose);
			if (status != PlayCardStatus.OK)
			{
				return status;
			}
		}
		return PlayCardStatus.OK;
	}

	/// <summary>
	/// No card action is running or queued and no effect is playing.
	/// </summary>
	public bool IsIdle()
	{
		return !cardMachineLogic.IsRunning() && !IsPlayingEffects;
	}

	public void AddLogLine(string text)
	{
		CardGameLogic.Instance.logLines.Add(new CardGameLogic.LogLine(text, logLineColor));
		CardGameLogic.Instance.widget.OnLogLine();
	}

	/// <summary>
	/// Plays a hand card or the hero ability: pays the mana, puts the card where it goes (play area,
	/// location) and queues its actions. An action card is put away by FinishPlayCard.
	/// </summary>
	public override void PlayCard(CardInstance card)
	{
		base.PlayCard(card);
		CardGameLogic.Instance.cardsPlayed.Add(card);
		BattleStatisticsManager.Instance.RegisterPlayCardEvent(card);
		AddLogLine(card.GetDisplayName());
		if (card.asset.cost != 0)
		{
			m_SideInst.AddAttrModfication(AttType.MANA, card, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -card.asset.cost);
		}

		switch (card.asset.cardType)
		{
		case CardType.ABILITY:
			card.AddAttrModfication(AttType.STUN_TTL, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, 1);
			m_bCanUseAbility = false;
			TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.USE_ABILITY);
			cardMachineLogic.Play(card, ActionPoint.INSTANT);
			break;
		case CardType.ALLY:
		case CardType.ENCOUNTER:
			m_cardsPlayedThisTurn++;
			EnterIngame(card);
			cardMachineLogic.Play(card, ActionPoint.ENTER_INGAME);
			break;
		case CardType.LOCATION:
			m_cardsPlayedThisTurn++;
			CardGameLogic.Instance.location.Add(card);
			cardMachineLogic.Play(card, ActionPoint.ENTER_LOCATION);
			break;
		default:
			m_cardsPlayedThisTurn++;
			cardMachineLogic.Play(card, ActionPoint.INSTANT);
			break;
		}
	}

	/// <summary>
	/// After its actions, an action card goes to the pile its asset names.
	/// </summary>
	public void FinishPlayCard(CardInstance card)
	{
		CardActionAsset actionAsset = card.asset as CardActionAsset;
		if (actionAsset == null)
		{
			return;
		}
		if (actionAsset.returnPile == ReturnCardPile.DECK_PILE)
		{
			ShuffleBack(card);
		}
		else
		{
			Discard(card);
		}
	}

	/// <summary>
	/// The attacker pays its attack costs and is spent for the turn; both strike at once with the
	/// attack values the event recorded (only an ally strikes back).
	/// </summary>
	public virtual void Attack(AttackEvent attackEvent)
	{
		CardInstance attacker = attackEvent.attacker as CardInstance;
		CardInstance defender = attackEvent.defender as CardInstance;
		if (attacker.PayCost(ActionCostPoint.ATTACK) != ActionPayStatus.SUCCESS)
		{
			return;
		}
		attacker.AddAttrModfication(AttType.STUN_TTL, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, 1);
		AddLogLine(attacker.GetDisplayName() + " > " + defender.GetDisplayName());
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.ALLY_ATTACK);

		Strike(attacker, defender, (int)attackEvent.damageAttacker);
		if (defender.asset.cardType == CardType.ALLY)
		{
			Strike(defender, attacker, (int)attackEvent.damageDefender);
		}
	}

	/// <summary>
	/// A lethal source kills the ally it wounds.
	/// </summary>
	private void Strike(CardInstance source, CardInstance target, int attack)
	{
		AttributeInstance health = target.FindAttribute(AttType.HEALTH);
		int before = health.Value;
		target.AddAttrModfication(AttType.HEALTH, source, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -attack);
		if (health.Value < before && source.HasPositiveAttribute(AttType.LETHAL) && target.asset.cardType == CardType.ALLY)
		{
			target.AddAttrModfication(AttType.HEALTH, source, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -health.Value);
		}
		if (health.Value < before)
		{
			source.sideLogic.cardMachineLogic.OnDamaged(source, target, before - health.Value, null);
		}
	}

	/// <summary>
	/// Cards beyond a full hand are burnt; an empty deck costs health for each missing card.
	/// </summary>
	public void DrawCards(int count)
	{
		for (int i = 0; i < count; i++)
		{
			if (!deck.HasCardsToDraw())
			{
				m_bMissedDrawCard = true;
				PunishCannotDrawCard();
				continue;
			}
			CardInstance card = deck.PopTop();
			if (hand.Count < m_MaxInHandCards)
			{
				hand.Add(card);
			}
			else
			{
				discard.Add(card);
			}
		}
	}

	/// <summary>
	/// A new turn: one more mana (up to the game's maximum) and a full refill, the draw, then the
	/// start-of-turn actions of the cards in play.
	/// </summary>
	public void StartTurn()
	{
		CardGameAsset rules = CardGameLogic.Instance.CardGameAsset;
		OnStartRound();
		if (CurrentTurn > 1 && m_SideInst.FindAttribute(AttType.MANA).MaxValue < rules.maxMana)
		{
			m_SideInst.AddAttrModfication(AttType.MANA, null, null, TimeScope.END_GAME, ModificationType.MAX_VALUE_DELTA, 1);
		}
		m_SideInst.AddAttrModfication(AttType.MANA, null, null, TimeScope.END_GAME, ModificationType.RESET_MAX, 0);
		m_bShouldEndTurn = false;
		m_bCanUseAbility = true;
		m_cardsPlayedThisTurn = 0;

		DrawCards(m_cardsDrawCount);
		m_cardsDrawCount = rules.playerCardsStartRoundDrawCount;

		ingameEnc.ForEach(card => cardMachineLogic.Play(card, ActionPoint.START_TURN));
		ingame.ForEach(card => cardMachineLogic.Play(card, ActionPoint.START_TURN));
	}

	public void EndTurn()
	{
		ingameEnc.ForEach(card => cardMachineLogic.Play(card, ActionPoint.END_TURN));
		ingame.ForEach(card => cardMachineLogic.Play(card, ActionPoint.END_TURN));
	}

	public override void ManualEndTurn()
	{
		base.ManualEndTurn();
		m_bShouldEndTurn = true;
	}

	/// <summary>
	/// The living targets of the kind on this side (hand cards always count), filtered by subtype;
	/// RANDOM keeps one of them.
	/// </summary>
	public override void CollectSideTargets(CardActionSelection selection, EntityInstance relativeTo, CardTarget targetType, ChooseType chooseType, CardSubType cardSubType, bool excludeCurrent)
	{
		Predicate<CardInstance> alive = c => c.IsAlive();
		Predicate<CardInstance> ally = c => c.asset.cardType == CardType.ALLY;
		CardActionSelection found = new CardActionSelection();
		switch (targetType)
		{
		case CardTarget.CHARACTER:
			found.AddSelectionRange(characters.FindAll(c => c.IsAlive()));
			break;
		case CardTarget.INGAME:
			found.AddSelectionRange(ingame.Items.FindAll(alive));
			found.AddSelectionRange(ingameEnc.Items.FindAll(alive));
			break;
		case CardTarget.INGAME_ACTIVE:
			found.AddSelectionRange(ingame.Items.FindAll(alive));
			break;
		case CardTarget.INGAME_PASSIVE:
			found.AddSelectionRange(ingameEnc.Items.FindAll(alive));
			break;
		case CardTarget.ALL_ACTIVE:
			found.AddSelectionRange(ingame.Items.FindAll(alive));
			found.AddSelectionRange(characters.FindAll(c => c.IsAlive()));
			break;
		case CardTarget.HAND:
			found.AddSelectionRange(hand.Items);
			break;
		case CardTarget.HAND_ACTIVE:
			found.AddSelectionRange(hand.Items.FindAll(ally));
			break;
		case CardTarget.INGAME_HAND_ACTIVE:
			found.AddSelectionRange(hand.Items.FindAll(ally));
			found.AddSelectionRange(ingame.Items.FindAll(ally));
			break;
		case CardTarget.SIDE:
			found.AddSelection(m_SideInst);
			break;
		case CardTarget.CURRENT_ENTITY:
			if (relativeTo != null && relativeTo.sideLogic == this)
			{
				found.AddSelection(relativeTo);
			}
			break;
		default:
			Util.WarnIllegal();
			break;
		}
		if (cardSubType != CardSubType.NONE)
		{
			found.targetCards.RemoveAll(c => c.asset.cardSubType != cardSubType);
			found.targetCharacters.RemoveAll(c => c.asset.cardSubType != cardSubType);
		}
		if (excludeCurrent && relativeTo != null)
		{
			found.Remove(relativeTo);
		}
		if (chooseType == ChooseType.RANDOM && found.Count > 1)
		{
			selection.AddSelection(RandomUtil.RandomElement(found.AsEntityList()));
		}
		else
		{
			selection.AddSelectionRange(found.AsEntityList());
		}
	}

	/// <summary>
	/// The widgets of the targets CollectSideTargets would find (sides have none).
	/// </summary>
	public override List<UISelectable> FindSelectableItems(CardTarget targetType, CardSubType cardSubType)
	{
		List<UISelectable> items = new List<UISelectable>();
		switch (targetType)
		{
		case CardTarget.CHARACTER:
			items.AddRange(characters.FindSelectableItems(cardSubType));
			break;
		case CardTarget.INGAME:
			items.AddRange(ingame.FindSelectableItems(CardListEntity.EntitySelType.BOTH, cardSubType, true));
			items.AddRange(ingameEnc.FindSelectableItems(CardListEntity.EntitySelType.BOTH, cardSubType, true));
			break;
		case CardTarget.INGAME_ACTIVE:
			items.AddRange(ingame.FindSelectableItems(CardListEntity.EntitySelType.ACTIVE, cardSubType, true));
			break;
		case CardTarget.INGAME_PASSIVE:
			items.AddRange(ingameEnc.FindSelectableItems(CardListEntity.EntitySelType.BOTH, cardSubType, true));
			break;
		case CardTarget.ALL_ACTIVE:
			items.AddRange(ingame.FindSelectableItems(CardListEntity.EntitySelType.ACTIVE, cardSubType, true));
			items.AddRange(characters.FindSelectableItems(cardSubType));
			break;
		case CardTarget.HAND:
			items.AddRange(hand.FindSelectableItems(CardListEntity.EntitySelType.BOTH, cardSubType, false));
			break;
		case CardTarget.HAND_ACTIVE:
			items.AddRange(hand.FindSelectableItems(CardListEntity.EntitySelType.ACTIVE, cardSubType, false));
			break;
		case CardTarget.INGAME_HAND_ACTIVE:
			items.AddRange(hand.FindSelectableItems(CardListEntity.EntitySelType.ACTIVE, cardSubType, false));
			items.AddRange(ingame.FindSelectableItems(CardListEntity.EntitySelType.ACTIVE, cardSubType, true));
			break;
		case CardTarget.CURRENT_ENTITY:
			CardListItem item = CurrentCard == null ? null : FindCardWidget(CurrentCard);
			if (item != null)
			{
				items.Add(item.GetComponent<UISelectable>());
			}
			break;
		}
		return items;
	}
}
