/*
 * Holds a bot's decision state between its behaviour tree and the caller: the picked target
 * characters and cards, a hand refill mana total, queued forced plans and forced card selections,
 * and the chosen attack plan. The lists exist only while the component is enabled, because
 * OnEnable creates them and OnDisable sets them to null. Subclasses call Reset before running the
 * tree, so targets, plan and mana total start empty. Queued forced entries are not cleared by that
 * reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BotDecision : BehaviourComponent
{

    [NonSerialized]
    public System.Collections.Generic.List<CharacterInstance> targetCharacters = null;
    [NonSerialized]
    public List<CardInstance> targetCards = null;

    [NonSerialized]
    public float statsTotalHandRefillMana = 0;

    /// <summary>
    /// Queue of plans taken in order, one per call, by BotDecisionPlayCard.Select before the tree
    /// runs.
    /// </summary>
    [NonSerialized]
    public System.Collections.Generic.List<BotAttackPlan> forcedAttackPlans = null;
    /// <summary>
    /// FIFO queue of cards filled by EnqueueForceSelection and drained by DequeForceSelection.
    /// </summary>
    [NonSerialized]
    public System.Collections.Generic.List<CardInstance> forcedSelectables = null;

    /// <summary>
    /// Written only through the AttackPlan setter. Subclasses read it directly after the tree
    /// succeeds.
    /// </summary>
    [NonSerialized]
    protected BotAttackPlan attackPlan = null;





    void OnEnable()
    {
        forcedSelectables = new List<CardInstance>();
        forcedAttackPlans = new List<BotAttackPlan>();
        targetCharacters = new List<CharacterInstance>();
        targetCards = new List<CardInstance>();
    }

    void OnDisable()
    {
        targetCharacters = null;
        targetCards = null;
        forcedAttackPlans = null;
        forcedSelectables = null;
    }


    public void ResetEverythingButBehaviour()
    {
		ResetSelection();
        attackPlan = null;
        statsTotalHandRefillMana = 0;
    }

    // Don't reset forced selections. They may be set before calling this method.
    public void ResetSelection()
    {
        // The null checks let this run while the component is disabled, when the lists are null.
        if (targetCharacters != null) targetCharacters.Clear();
        if (targetCards != null) targetCards.Clear();
    }

    public BotAttackPlan AttackPlan
    {
        set
        {
            attackPlan = value;
        }
    }

    protected void Reset()
    {
        ResetEverythingButBehaviour();
        // Clears the decision data first and then the base behaviour state, so each Select starts
        // from nothing.
        ResetBehaviour();
    }



    public BotVSBLogic CurrentSide
    {
        get
        {
            // Looks the logic up on the same GameObject on every access and asserts that it is
            // there.
            BotVSBLogic botLogic = gameObject.GetComponent<BotVSBLogic>();
            Util.Assert(botLogic != null);
            return botLogic;
        }
    }

    public SideLogic OtherSide
    {
        get
        {
            BotVSBLogic botLogic = gameObject.GetComponent<BotVSBLogic>();
            Util.Assert(botLogic != null);
            // The opponent is found from the bot logic's own SideType, not from whose turn it is.
            return CardGameLogic.Instance.GetSideLogicOther(botLogic.SideType);
        }
    }

	public void EnqueueForceSelection(CardInstance cardInst)
    {
        if (cardInst == null)
        {
            // A null card is reported and then dropped, so it never reaches the queue.
            Util.Assert(false, "Attempt to for NULL card.");
            return;
        }
        forcedSelectables.Add(cardInst);
    }

    public CardInstance DequeForceSelection()
    {
        // An empty queue returns null rather than throwing.
        if (forcedSelectables.Count <= 0)
        {
            return null;
        }
        CardInstance cardInst = forcedSelectables[0];
        // Removes from the front, so cards come out in the order they were enqueued.
        forcedSelectables.RemoveAt(0);
        return cardInst;
    }
}
