/*
 * Serializable record tying a numeric client ability id and an ability name to the list of card
 * actions it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardAbilityEntity : MultiAssetRoot
{
    [ReadOnly]
    public int cardAbilityId;
    public string cardAbilityName;

    [HideInInspector]
    public List<CardAction> actions = new List<CardAction>();
}
