/*
 * Simulates a conversion action. An amount is taken from an attribute of the source side's
 * character and multiplied into attribute changes on every selected entity. The amount is a fixed
 * count when sourceFixedTimes is positive, otherwise the attribute value divided by sourceRate.
 * When consumption is set or a fixed count is used, the source attribute is charged the amount
 * times the rate. Afterwards, selected cards left with zero or less health are removed.
 */
using System.Collections.Generic;
using BTAI;
using UnityEngine;

public class BotSimCardAction_CardActionConvert
{
    public static void SimulateAction(BotSimContext botSimContext, CardActionConvert cardActionConvert, bool currentIsBot)
    {
        // The source side is relative to the acting card. CURRENT with a bot card means the bot,
        // and OTHER with a bot card means the player.
        BotSimSide sourceSide = (cardActionConvert.sourceSide == SideType.CURRENT) == currentIsBot?
            botSimContext.bot : botSimContext.player;
        CharacterInstance sourceCharInst = sourceSide.character;

        Util.Assert(cardActionConvert.sourceRate >= 1);
        // RANDOM picks one consumable stat attribute of the character instead of a named one.
        AttributeInstance sourceAttInst = (cardActionConvert.sourceAttibute == AttType.RANDOM) ?
            CardTools.ChooseRandomConsumableStatAttrInst(sourceCharInst, -1, true) :
            sourceCharInst.FindAttribute(cardActionConvert.sourceAttibute);

        // With no source attribute the action does nothing.
        if (sourceAttInst == null) return;

        // Example: a value of 7 with rate 2 gives 7 / 2 = 3 by integer division. A fixed count of
        // 2 gives 2 whatever the value is.
        int quantityReceived = cardActionConvert.sourceFixedTimes > 0 ? cardActionConvert.sourceFixedTimes :
            (sourceAttInst.Value / Mathf.Max(cardActionConvert.sourceRate, 1));

        if (quantityReceived > 0L && sourceCharInst.CanConsumeAttribute(cardActionConvert.sourceAttibute, -quantityReceived))
        {
            botSimContext.Selection.ForEach((ent) =>
            {
                cardActionConvert.targetAttributes.ForEach((tattVal) =>
                {
                    // Target attributes with a zero value are skipped.
                    if (tattVal.value != 0)
                    {
                        // Each selected entity gets quantity times value. For example, 3 × 2 adds
                        // 6.
                        ent.AddAttrModfication(tattVal.attType, botSimContext.current.Peek(), cardActionConvert,
                                cardActionConvert.timeScope, ModificationType.VALUE_DELTA, quantityReceived * tattVal.value);
                    }
                });
            });

            if (cardActionConvert.consumeSourceAttribute || cardActionConvert.sourceFixedTimes > 0)
            {
                // The source is charged the quantity times the rate. For example, 3 × 2 takes away
                // 6.
                sourceCharInst.AddAttrModfication(sourceAttInst.type, botSimContext.current.Peek(), cardActionConvert,
                TimeScope.END_GAME, ModificationType.VALUE_DELTA, -quantityReceived * cardActionConvert.sourceRate);
            }

            // Remove destroyed cards that the conversion effect could have affected
            botSimContext.Selection.ForEach((ei) =>
            {
                // CardActionDestroyTarget is handled specially. Don't do anything here.
                AttributeInstance hpAtt = ei.FindAttribute(AttType.HEALTH);
                // Entities without a health attribute are left in place.
                if (hpAtt != null && hpAtt.Value <= 0)
                {
                    CardInstance cardInst = ei as CardInstance;
                    botSimContext.Remove(cardInst, cardInst.sideLogic.IsBot());
                }
            });
        }
    }
}
