/*
 * Resets, runs the mulligan tree and returns a new list with the cards the tree picked to replace.
 * The list is empty unless the tree succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using BTAI;

public class BotDecisionMulligan : BotDecision
{
    public List<CardInstance> Select()
    {
        Reset();

        List<CardInstance> replacedCards = new List<CardInstance>();
        if (OnUpdateBehaviour() == BehaviourNode.Status.SUCCESS)
        {
            replacedCards.AddRange(this.targetCards);
        }
        return replacedCards;
    }
}
