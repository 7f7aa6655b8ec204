/*
 * Adds a draw action's card count to the drawn-cards stat of its target side. No card is actually
 * moved in the simulation.
 */
using BTAI;
using UnityEngine;

public class BotSimCardAction_CardActionDrawCards
{
    public static void SimulateAction(BotSimContext botSimContext, CardActionDrawCards cardActionDrawCards, bool currentIsBot)
    {
        // The target side is resolved relative to whether the acting card belongs to the bot.
        BotSimSide targetSimSide = botSimContext.GetSimSide(cardActionDrawCards.targetSide, currentIsBot);
		int value = GetValue (cardActionDrawCards, cardActionDrawCards.drawCount.valueType, botSimContext, currentIsBot, cardActionDrawCards.drawCount.statId);
        targetSimSide.simStats.drawnCards += value;
    }

    private static int GetValue (CardActionDrawCards cardActionDrawCards, ValueType valueType, BotSimContext botSimContext, bool currentIsBot, GameStatType statId)
	{
        // DIRECT uses the configured count as-is.
        if (cardActionDrawCards.drawCount.valueType == ValueType.DIRECT)
        {
            return cardActionDrawCards.drawCount.value;
        }
		else if (cardActionDrawCards.drawCount.valueType == ValueType.CONVERT_ATT)
		{
			BotSimSide sourceSide = botSimContext.GetSimSide (cardActionDrawCards.drawCount.sourceSide, currentIsBot);
			AttributeInstance sourceAttr = sourceSide.character.FindAttribute (cardActionDrawCards.drawCount.sourceAttribute);
			// Integer division: an attribute of 5 with rate 2 and value 1 gives (5 / 2) × 1 = 2. A
			// missing attribute gives 0.
			int retVal = sourceAttr == null ? 0 : (sourceAttr.Value / cardActionDrawCards.drawCount.sourceRate) * cardActionDrawCards.drawCount.value;
			return retVal;
		}

        // Any other value type asserts and falls back to the configured count.
        Util.Assert(false);
		return cardActionDrawCards.drawCount.value;

    }
}
