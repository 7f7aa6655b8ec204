using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs card actions for the side whose turn it is. Play queues a card's actions for an action
/// point; the card state machine (stateMachineInstance) then takes them one by one: choose the
/// targets (automatically or by the player), execute, next. Actions triggered on the way (damage,
/// destruction, summons) are queued behind. While idle, dead cards leave the board.
/// </summary>
[Serializable]
public class CardMachineLogic
{
	private class Job
	{
		public CardInstance card;
		public ActionPoint actionPoint;
		public int next;
	}

	public StateMachineInstance stateMachineInstance;

	[NonSerialized] private List<Job> jobs = new List<Job>();
	[NonSerialized] private CardInstance currentCard;
	[NonSerialized] private CardAction currentAction;
	[NonSerialized] private CardInstance sideCardBeforeRun;
	[NonSerialized] public CardActionSelection selection;

	/// <summary>
	/// The machine of the side whose turn it is; null when no side is current.
	/// </summary>
	public static CardMachineLogic Current
	{
		get
		{
			CardGameLogic cgl = CardGameLogic.Instance;
			return cgl != null && cgl.IsAnyPlayerActive() ? cgl.SideLogic.cardMachineLogic : null;
		}
	}

	public CardInstance CurrentCard
	{
		get { return currentCard; }
	}

	public CardAction CurrentAction
	{
		get { return currentAction; }
	}

	public CardActionTargetSelection CurrentActionTargetSelection
	{
		get { return currentAction as CardActionTargetSelection; }
	}

	public void Reset()
	{
		stateMachineInstance.Reset();
		jobs.Clear();
		currentCard = null;
		currentAction = null;
		sideCardBeforeRun = null;
		selection = null;
	}

	public bool IsRunning()
	{
		return stateMachineInstance.IsRunning || jobs.Count > 0;
	}

	public bool IsPlaying()
	{
		return IsRunning() && currentAction != null;
	}

	/// <summary>
	/// An action has got its targets and is played: a tutorial stage may wait for that.
	/// </summary>
	public void IncPlayedActionCount()
	{
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.PLAY_CARD_ACTION);
	}

	/// <summary>
	/// Queues the card's actions for the action point, if it has any.
	/// </summary>
	public void Play(CardInstance card, ActionPoint actionPoint)
	{
		if (card.asset.HasCardActionsForActionPoint(actionPoint))
		{
			jobs.Add(new Job { card = card, actionPoint = actionPoint, next = 0 });
		}
	}

	public void Update()
	{
		if (stateMachineInstance.IsRunning)
		{
			stateMachineInstance.UpdateState();
		}
		else if (jobs.Count > 0)
		{
			sideCardBeforeRun = CardGameLogic.Instance.CurrentCard;
			stateMachineInstance.Init();
		}
		else if (CardGameLogic.Instance.CanDiscardCorpses() && !CardGameLogic.Instance.GameTypeObject.IsPlayingEffects)
		{
			List<CardInstance> corpses = CardGameLogic.Instance.GameTypeObject.CollectCorpses();
			if (corpses.Count > 0)
			{
				BattleStatisticsManager.Instance.RegisterDestroyCardsEvent(corpses);
				corpses.ForEach(c => c.sideLogic.Discard(c));
			}
		}
	}

	/// <summary>
	/// Takes the next action that can run and makes it current (with its card as the side's current
	/// card). With none left, gives false and puts the side's current card back.
	/// </summary>
	public bool NextAction()
	{
		selection = null;
		while (jobs.Count > 0)
		{
			Job job = jobs[0];
			List<CardAction> actions = job.card.asset.Actions;
			if (job.next >= actions.Count)
			{
				jobs.RemoveAt(0);
				continue;
			}
			CardAction action = actions[job.next++];
			if (!CardTools.CanExecuteAction(job.actionPoint, action.actionPoint))
			{
				continue;
			}
			do
			{
				action = action.GetActualAction(job.card);
			} while (action is CardActionConditional);
			if (action == null || !action.CanExecuteAction(job.card))
			{
				continue;
			}
			currentCard = job.card;
			currentAction = action;
			CardGameLogic.Instance.CurrentCard = currentCard;
			return true;
		}
		currentCard = null;
		currentAction = null;
		CardGameLogic.Instance.CurrentCard = sideCardBeforeRun;
		return false;
	}

	public void AddSelectionSingle(Gfx2DListItemData data)
	{
		AddSelection((data as EntityListItemData).entInst);
	}

	public void AddSelection(EntityInstance entInst)
	{
		if (selection == null)
		{
			selection = new CardActionSelection();
		}
		selection.AddSelection(entInst);
	}

	/// <summary>
	/// Executes the current action on the selection. A target action without a selection (a manual
	/// choice that was not the current side's to make) takes a random target.
	/// </summary>
	public void ExecuteCurrentAction()
	{
		CardActionTargetSelection targetSelection = CurrentActionTargetSelection;
		if (targetSelection != null)
		{
			if (selection == null)
			{
				selection = new CardActionSelection();
				CardGameLogic.Instance.CollectTargets(selection, targetSelection.targetSide, currentCard, targetSelection.target, ChooseType.RANDOM, targetSelection.targetSubType, targetSelection.excludeCurrent);
			}
			if (selection.IsEmpty())
			{
				return;
			}
		}

		if (currentAction is CardActionModAtt)
		{
			CardActionModAtt modAtt = currentAction as CardActionModAtt;
			float delta = (modAtt.modSign == AttSign.NEGATIVE ? -1f : 1f) * modAtt.GetValue(currentCard);
			selection.ForEach(ent => ApplyToEntity(ent, modAtt.targetAttribute, delta, modAtt.timeScope, modAtt.typeModfication));
		}
		else if (currentAction is CardActionResetAtt)
		{
			CardActionResetAtt resetAtt = currentAction as CardActionResetAtt;
			selection.ForEach(ent => ApplyToEntity(ent, resetAtt.targetAttribute, 0f, TimeScope.END_GAME, resetAtt.modType));
		}
		else if (currentAction is CardActionConvert)
		{
			ExecuteConvert(currentAction as CardActionConvert);
		}
		else if (currentAction is CardActionModCost)
		{
			CardActionModCost modCost = currentAction as CardActionModCost;
			selection.ForEach(ent => ent.AddCost(modCost.actionCostPoint, modCost.attType == AttType.MANA ? ent.sideLogic.m_SideInst : ent.sideLogic.characters[0], modCost.attType, modCost.value));
		}
		else if (currentAction is CardActionDestroyTarget)
		{
			foreach (CardInstance card in selection.targetCards)
			{
				if (card.IsAlive() && !card.IsImmortal())
				{
					Play(card, ActionPoint.WHEN_DESTROYED);
					card.MarkDestroyed();
				}
			}
		}
		else if (currentAction is CardActionDiscard)
		{
			selection.targetCards.ForEach(card => card.sideLogic.Discard(card));
		}
		else if (currentAction is CardActionDrawCards)
		{
			CardActionDrawCards draw = currentAction as CardActionDrawCards;
			(currentCard.GetSideLogic(draw.targetSide) as PlayerLogic).DrawCards(draw.GetValue(currentCard));
		}
		else if (currentAction is CardActionSummon)
		{
			Summon((currentAction as CardActionSummon).summonables, false);
		}
		else if (currentAction is CardActionGetInHand)
		{
			Summon((currentAction as CardActionGetInHand).summonables, true);
		}
		else
		{
			Util.WarnUnimplemented();
		}
	}

	private static int Health(EntityInstance ent)
	{
		AttributeInstance health = ent.FindAttribute(AttType.HEALTH);
		return health == null ? 0 : health.Value;
	}

	/// <summary>
	/// RANDOM picks one stat the target can pay the change from. Health lost lets the card's drain
	/// heal its character, and triggers the target's TAKE_DAMAGE and, when it dies, WHEN_DESTROYED.
	/// </summary>
	private void ApplyToEntity(EntityInstance ent, AttType attType, float delta, TimeScope timeScope, ModificationType modType)
	{
		if (attType == AttType.RANDOM)
		{
			attType = CardTools.ChooseRandomConsumableStatAttr(ent as CharacterInstance, (int)delta, true);
			if (attType == AttType.NONE)
			{
				return;
			}
		}
		int healthBefore = Health(ent);
		ent.AddAttrModfication(attType, currentCard, currentAction, timeScope, modType, delta);
		int damage = healthBefore - Health(ent);
		if (damage > 0)
		{
			OnDamaged(currentCard, ent as CardInstance, damage, currentAction);
		}
		else if (damage < 0)
		{
			RegisterRestoredHealth(ent, -damage);
		}
	}

	/// <summary>
	/// The battle statistics count the health given back to the player's hero.
	/// </summary>
	private static void RegisterRestoredHealth(EntityInstance ent, int health)
	{
		if (health > 0 && ent is CharacterInstance && ent.sideLogic == CardGameLogic.Instance.Player1)
		{
			BattleStatisticsManager.Instance.RegisterRestoreHealthEvent(health);
		}
	}

	/// <summary>
	/// After source dealt damage to target: drain heals source's character by the damage, and the
	/// target's damage and destruction actions are queued.
	/// </summary>
	public void OnDamaged(CardInstance source, CardInstance target, int damage, CardAction cardAction)
	{
		if (source.HasDrain())
		{
			CharacterInstance character = source.sideLogic.characters[0];
			int healthBefore = Health(character);
			character.AddAttrModfication(AttType.HEALTH, source, cardAction, TimeScope.END_GAME, ModificationType.VALUE_DELTA, damage);
			RegisterRestoredHealth(character, Health(character) - healthBefore);
		}
		Play(target, ActionPoint.TAKE_DAMAGE);
		if (!target.IsAlive())
		{
			Play(target, ActionPoint.WHEN_DESTROYED);
		}
	}

	/// <summary>
	/// The source character's attribute, divided by the rate (or the fixed count), times each
	/// target value is added to every target; consuming actions then take it from the source.
	/// </summary>
	private void ExecuteConvert(CardActionConvert convert)
	{
		CharacterInstance source = currentCard.GetSideLogic(convert.sourceSide).characters[0];
		AttributeInstance sourceAtt = convert.sourceAttibute == AttType.RANDOM ?
			CardTools.ChooseRandomConsumableStatAttrInst(source, -1, true) : source.FindAttribute(convert.sourceAttibute);
		if (sourceAtt == null)
		{
			return;
		}
		int rate = Mathf.Max(convert.sourceRate, 1);
		int quantity = convert.sourceFixedTimes > 0 ? convert.sourceFixedTimes : sourceAtt.Value / rate;
		bool consume = convert.consumeSourceAttribute || convert.sourceFixedTimes > 0;
		if (quantity <= 0 || (consume && !source.CanConsumeAttribute(sourceAtt.type, -quantity * rate)))
		{
			return;
		}
		selection.ForEach(ent => convert.targetAttributes.ForEach(attValue =>
		{
			if (attValue.value != 0)
			{
				ApplyToEntity(ent, attValue.attType, quantity * attValue.value, convert.timeScope, ModificationType.VALUE_DELTA);
			}
		}));
		if (consume)
		{
			source.AddAttrModfication(sourceAtt.type, currentCard, convert, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -quantity * rate);
		}
	}

	/// <summary>
	/// Creates one of the cards at random for the current card's side: into the hand (if not full),
	/// or into play with its summon actions (if a slot is free).
	/// </summary>
	private void Summon(List<CardAsset> summonables, bool intoHand)
	{
		if (summonables.Count <= 0)
		{
			return;
		}
		SideLogic side = currentCard.sideLogic;
		int index = Util.RandomRange(0, summonables.Count);
		if (intoHand)
		{
			if (side.hand.Count < side.m_MaxInHandCards)
			{
				side.hand.Add(summonables[index].CreateInstance(side, DeckCard.SLOTID_OFFSET_GETINHAND_CARD + side.m_summonCount++));
			}
			return;
		}
		CardInstance card = summonables[index].CreateInstance(side, DeckCard.SLOTID_OFFSET_SUMMON_CARD + side.m_summonCount++);
		switch (card.asset.cardType)
		{
		case CardType.ALLY:
			if (side.CanPlayIngameCards())
			{
				side.EnterIngame(card);
				Play(card, ActionPoint.SUMMON);
			}
			break;
		case CardType.ENCOUNTER:
			if (side.CanPlayIngameEncounterCards())
			{
				side.EnterIngame(card);
				Play(card, ActionPoint.ENTER_INGAME);
			}
			break;
		case CardType.LOCATION:
			CardGameLogic.Instance.location.Add(card);
			Play(card, ActionPoint.ENTER_LOCATION);
			break;
		default:
			Play(card, ActionPoint.INSTANT);
			break;
		}
	}
}
