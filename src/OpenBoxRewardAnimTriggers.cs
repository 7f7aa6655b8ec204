/*
 * Maps a reveal or hide request for a reward row to an inspector-configured UnityEvent, keyed by
 * trigger type and card rarity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using MelmeVio.Data;
using MelmeVio.User;
using MelmeVio.Time;

public class OpenBoxRewardAnimTriggers : Gfx2DComponent
{
    [Serializable]
    public class BoxRewardTrigger
    {
        public TriggerType trigger;
        public Rarity cardRarity;
        public UnityEvent rewardEvent;
    }

    public enum TriggerType
    {
        REVEAL_CARD = 1,
        REVEAL_CARD_WITHOUT_ANIM,
        HIDE_CARD,
    }

    public List<BoxRewardTrigger> boxRewardTriggersList;
    public Rarity defaultRarity = Rarity.NONE;

    /// <summary>
    /// Invokes the entry matching both trigger and rarity; if none matches or its event is null,
    /// the defaultRarity entry for the same trigger runs instead, and if that is missing too
    /// nothing happens. Only the first match in list order is used.
    /// </summary>
    public void SetTrigger(TriggerType _triggerType, Rarity _rarity)
    {
        List<BoxRewardTrigger> cardAnimsList = boxRewardTriggersList.FindAll(x => x.trigger == _triggerType);
        if (cardAnimsList != null)
        {
            BoxRewardTrigger element = cardAnimsList.Find(x => x.cardRarity == _rarity);
            if (element != null && element.rewardEvent != null)
                element.rewardEvent.Invoke();
            else
            {
                //Invoke the event for the default rarity in case there are no events for the current rarity
                element = cardAnimsList.Find(x => x.cardRarity == defaultRarity);
                if (element != null && element.rewardEvent != null)
                    element.rewardEvent.Invoke();
            }
        }
    }
}
