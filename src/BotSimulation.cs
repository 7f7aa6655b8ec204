/*
 * Chooses the bot's move for a turn by simulating every candidate plan and scoring the resulting
 * game state. BestPlan builds a reference context and a plan table, runs SimulatePlan on each
 * entry's cleanContext, adds a bonus to card plays that beat doing nothing, sorts, and returns the
 * top plan or null when nothing beats the do-nothing score. SimulatePlan replays start-of-turn
 * effects, then the proposed action, then end-of-turn effects, before computing utility. The
 * static isInBotSimulation flag and the weights are set while BestPlan runs and are exposed
 * through IsInBotSimulation and Weights.
 */
using System;
using System.Linq;
using BTAI;
using UnityEngine;
using PlayerIdentity = System.Int64;

public class BotSimulation {
    private static bool isInBotSimulation = false;
    /// <summary>
    /// Copied from the weights passed to BestPlan and cleared to null only on the path that returns
    /// a plan.
    /// </summary>
    private static BNActionUtilityFunctionSimChooseBestAction.UtilityWeights weights;

    public static bool IsInBotSimulation {
        get {
            return isInBotSimulation;
        }
    }

    public static BNActionUtilityFunctionSimChooseBestAction.UtilityWeights Weights {
        get {
            return weights;
        }
    }

    /// <summary>
    /// One tolerance serves two checks: which card plays earn the hand bias, and whether the best
    /// plan beats doing nothing at all.
    /// </summary>
    private static float UTILITY_VALUE_EPSILON = 0.0001f;

    public static BotAttackPlan BestPlan(BotVSBLogic botLogic, PlayerLogic playerLogic, BotDecision botPlayCardDecision, BNActionUtilityFunctionSimChooseBestAction.UtilityWeights weights_)
    {
        weights = weights_;

        isInBotSimulation = true;

        BotSimContext refSimContext = BotSimContext.Create(botLogic, playerLogic, botPlayCardDecision);

        BotPlanTable planTable = BotPlanTable.Create(refSimContext, botLogic);

        // Compute the utility for each plan
        foreach (var entry in planTable.plans)
        {
            // Each entry is scored through its own cleanContext, source and target cards rather
            // than through refSimContext.
            entry.utility = SimulatePlan(entry.plan.Attack, entry.cleanContext, entry.cleanSource, entry.cleanTarget, weights_);
        }

        // Compute a bias value for playing cards from hand.
        float donothingUtility = planTable.doNothingEntry.utility;

        foreach (var entry in planTable.plans)
        {
            if (entry.plan.Attack != BotAttackPlan.AttackType.CARD_PLAY)
                continue;

            // A card play gets the bias only if it beats doing nothing by more than epsilon. For
            // example, with do-nothing at 1.0, a play scoring 1.00005 gives 1.00005 - 0.0001 =
            // 0.99995, which is at most 1.0, so it is skipped.
            if (entry.utility - UTILITY_VALUE_EPSILON <= donothingUtility)
                continue;

            entry.utility += weights_.playFromHandBias;
        }

        planTable.SortByUtility();
        planTable.PrintPlanUtility(donothingUtility);

        // Skip doing anything
        if (planTable.plans.Count <= 0 || planTable.plans[0].utility <= donothingUtility + UTILITY_VALUE_EPSILON)
        {
            // Reached when the table is empty or the best score is within epsilon of doing
            // nothing; a null plan means the bot takes no action.
            isInBotSimulation = false;
            return null; 
        }

        // After SortByUtility, this first entry is the one compared against do-nothing above and
        // is the one returned.
        BotPlanTable.Entry bestEntry = planTable.plans[0];

        // Ability offers a manual selection, treat is specially here
        if (bestEntry.plan.Attack == BotAttackPlan.AttackType.HERO_ABILITY && bestEntry.plan.source.HasAnyManualSelection())
        {
            // The if below repeats the assert's condition, so indexing [0] is skipped when the
            // simulation made no forced selection.
            Util.Assert(bestEntry.cleanContext.forcedSelections.Count > 0);

            if (bestEntry.cleanContext.forcedSelections.Count > 0)
            {
                var cardInstSim = bestEntry.cleanContext.forcedSelections[0];
                var cardInstOriginal = FindOriginalCard(refSimContext, cardInstSim);
                Util.Assert(cardInstOriginal != null);
                // The card picked inside the simulation is mapped back to its original card and
                // becomes the plan's target.
                bestEntry.plan.target = cardInstOriginal;
            }
        }

        // Transfer selections made in simlulation to main context
        foreach (CardInstance cardInstSim in bestEntry.cleanContext.forcedSelections)
        {
            // Every forced selection, including the one used as target above, is queued on the
            // decision as its original card, in list order.
            var cardInstOriginal = FindOriginalCard(refSimContext, cardInstSim);
            botPlayCardDecision.EnqueueForceSelection(cardInstOriginal);
        }

        isInBotSimulation = false;
        weights = null;

        return bestEntry.plan;
    }

    private static CardInstance FindOriginalCard(BotSimContext refSimContext, CardInstance cardInstSim)
    {
        // An identity of -1 is rejected. The bot side is searched first, and the player side only
        // if the bot side finds nothing.
        Util.Assert(cardInstSim != null && cardInstSim.Identity != -1);

        CardInstance cardInstOriginal = null;
    
        if (cardInstOriginal == null)
            cardInstOriginal = refSimContext.bot.FindOriginalCard(cardInstSim);

        if (cardInstOriginal == null)
            cardInstOriginal = refSimContext.player.FindOriginalCard(cardInstSim);
            
        Util.Assert(cardInstOriginal != null);

        return cardInstOriginal;
    }

    public static bool isSimPlanLevel = true;

    public static float SimulatePlan(BotAttackPlan.AttackType botPlanAttack, BotSimContext cleanSimContext, CardInstance cleanSource, CardInstance cleanTarget, BNActionUtilityFunctionSimChooseBestAction.UtilityWeights weights_)
    {
        // Start-of-turn effects run before the proposed action and end-of-turn effects after it;
        // each pass goes over the ingameEnc list, then the ingame list, bot side before player
        // side.
        isSimPlanLevel = true;

        // Apply all turn start outcomes to all game state
        cleanSimContext.bot.ingameEnc.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.START_TURN, ci));
        cleanSimContext.bot.ingame.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.START_TURN, ci));
        cleanSimContext.player.ingameEnc.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.START_TURN, ci));
        cleanSimContext.player.ingame.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.START_TURN, ci));

        // CARD_PLAY and HERO_ABILITY share the play-card simulation. DO_NOTHING changes nothing,
        // so its utility reflects only the turn start and end effects. NONE and any unknown value
        // only warn.
        switch (botPlanAttack)
        // Apply the action that the Bot is proposing
        {
            case BotAttackPlan.AttackType.ALLY_ATTACK:
                BotSimAllyAttack.Simulate(cleanSimContext, cleanSource, cleanTarget);
                break;
            case BotAttackPlan.AttackType.CARD_PLAY:
            case BotAttackPlan.AttackType.HERO_ABILITY:
                BotSimPlayCard.Simulate(cleanSimContext, cleanSource);
                break;
            case BotAttackPlan.AttackType.DO_NOTHING:
                break;
            default:
            case BotAttackPlan.AttackType.NONE:
                Util.WarnIllegal();
                break;
        }

        // Apply all turn end outcomes to all game state
        cleanSimContext.bot.ingameEnc.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.END_TURN, ci));
        cleanSimContext.bot.ingame.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.END_TURN, ci));
        cleanSimContext.player.ingameEnc.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.END_TURN, ci));
        cleanSimContext.player.ingame.ForEach(ci => BotSimCardAction.Simulate(cleanSimContext, ActionPoint.END_TURN, ci));

        // The score is taken from the context after the whole turn has been replayed on it.
        return cleanSimContext.ComputeUtility();
    }
}
