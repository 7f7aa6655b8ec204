/*
 * Simulates destroying every selected card. WHEN_DESTROYED actions run for all targets first, and
 * the cards are removed only afterwards, so those actions still see every target in play.
 */
using System.Collections.Generic;
using BTAI;
using UnityEngine;

public class BotSimCardAction_CardActionDestroyTarget
{
    public static void SimulateAction(BotSimContext botSimContext, CardActionDestroyTarget cardActionDestroyTarget, bool currentIsBot)
    {
        botSimContext.Selection.targetCards.ForEach((ci) =>
        {
            BotSimCardAction.Simulate(botSimContext, ActionPoint.WHEN_DESTROYED, ci);
        });

        botSimContext.Selection.targetCards.ForEach((ci) =>
        {
            botSimContext.Remove(ci, ci.sideLogic.IsBot());
        });
    }
}
