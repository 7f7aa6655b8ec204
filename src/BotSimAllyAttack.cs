/*
 * Simulates ally combat inside a BotSimContext. Simulate runs one exchange of damage between two
 * cards: the defender hits back only when it is an ally, drain heals the owner's character,
 * TAKE_DAMAGE and WHEN_DESTROYED card actions run, and dead cards are removed last. To choose a
 * target, each enemy candidate is tried on its own clone of the context, and the clones are ranked
 * by ComputeUtility. SimulateBestAttack then applies the best of these attacks to the context it
 * was given.
 */
using System.Collections.Generic;
using BTAI;
using UnityEngine;

public class BotSimAllyAttack
{    
    /// <summary>
    /// Pairs a simulated clone with the score it had right after the candidate attack was
    /// simulated.
    /// </summary>
    private class SelSimEntry
    {
        // Reference data
        public CardInstance attackerInst;
        public CardInstance defenderInst;

        // Simulation data
        public BotSimContext context;
        public float utility;

        public SelSimEntry(BotSimContext context_, CardInstance attackerInst_, CardInstance defenderInst_)
        {
            this.context = context_;
            this.attackerInst = attackerInst_;
            this.defenderInst = defenderInst_;
            // The utility is computed once, at construction, so it reflects the clone's state at
            // that moment.
            this.utility = context.ComputeUtility();
        }
    }

    public static void Simulate(BotSimContext botSimContext, CardInstance botCardInst, CardInstance playerCardInst)
    {
        // Preconditions: the attacker is an ally with attack and health. The defender is an ally
        // or an ability card with health, and only an ally defender needs attack.
        Util.Assert(botCardInst != null && botCardInst.asset.cardType == CardType.ALLY);
        Util.Assert(botCardInst.FindAttribute(AttType.ATTACK) != null && botCardInst.FindAttribute(AttType.HEALTH) != null);
        Util.Assert(playerCardInst != null && (playerCardInst.asset.cardType == CardType.ALLY || playerCardInst.asset.cardType == CardType.ABILITY));
        Util.Assert((playerCardInst.asset.cardType == CardType.ABILITY || playerCardInst.FindAttribute(AttType.ATTACK) != null) && playerCardInst.FindAttribute(AttType.HEALTH) != null);

        // Apply attacks to health
        if (playerCardInst.asset.cardType == CardType.ALLY)
        {
            float playerInitialAttack = playerCardInst.FindAttribute(AttType.ATTACK).Value;
            // Counter-damage comes first. The returned change, for example -3, is what drain
            // credits back to the defender's character, here +3.
            float botDelta = botCardInst.AddAttrModficationChange(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -playerInitialAttack);
            // Drain heals only when health actually went down.
            if (playerCardInst.HasDrain() && botDelta < 0)
            {
                botSimContext.GetSimSide(playerCardInst).character.AddAttrModfication(AttType.HEALTH, playerCardInst, null,
                    TimeScope.END_GAME, ModificationType.VALUE_DELTA, -botDelta);
            }
        }

        // The attacker's attack is read after taking counter-damage, but only health was changed,
        // so the attack value is the same.
        float botInitialAttack = botCardInst.FindAttribute(AttType.ATTACK).Value;
        float playerDelta = playerCardInst.AddAttrModficationChange(AttType.HEALTH, botCardInst, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -botInitialAttack);
        if (botCardInst.HasDrain() && playerDelta < 0)
        {
            botSimContext.GetSimSide(botCardInst).character.AddAttrModfication(AttType.HEALTH, botCardInst, null,
                TimeScope.END_GAME, ModificationType.VALUE_DELTA, -playerDelta);
        }

        // Take care of when conditions
        if (playerCardInst.asset.cardType == CardType.ALLY)
        {
            // Take damage
            BotSimCardAction.Simulate(botSimContext, ActionPoint.TAKE_DAMAGE, playerCardInst);
        }
        // The attacker always gets TAKE_DAMAGE, even against an ability card that dealt no damage.
        BotSimCardAction.Simulate(botSimContext, ActionPoint.TAKE_DAMAGE, botCardInst);

        // Destroy triggers for both cards run before either card is removed, so those actions
        // still see both cards in play.
        if (playerCardInst.asset.cardType == CardType.ALLY && playerCardInst.FindAttribute(AttType.HEALTH).Value <= 0)
        {
            // Destroyed
            BotSimCardAction.Simulate(botSimContext, ActionPoint.WHEN_DESTROYED, playerCardInst);
        }

        if (botCardInst.FindAttribute(AttType.HEALTH).Value <= 0)
        {
            // Destroyed
            BotSimCardAction.Simulate(botSimContext, ActionPoint.WHEN_DESTROYED, botCardInst);
        }

        // Remove destroyed cards
        if (playerCardInst.asset.cardType == CardType.ALLY && playerCardInst.FindAttribute(AttType.HEALTH).Value <= 0)
            botSimContext.Remove(playerCardInst, false);
        if (botCardInst.FindAttribute(AttType.HEALTH).Value <= 0)
            botSimContext.Remove(botCardInst, true);
    }

    private static CardInstance GetBestTargetOfAttack(BotSimContext botSimContext, CardInstance attackerInst)
    {
        // Collect targets
        CardActionSelection defendersAll = new CardActionSelection();
        // Collects every active target on the side opposite the attacker.
        botSimContext.CollectBotSideTargets(defendersAll, SideType.OTHER, attackerInst, attackerInst.sideLogic.IsBot(), CardTarget.ALL_ACTIVE, CardSubType.NONE, false);

        // Have to have enemy target otherwise current card not even selectable.
        if (defendersAll.Count <= 0) return null;

        List<BotSimContext> selectionSimResults = SimulateEachSingleSelection(botSimContext, attackerInst, defendersAll);
        // Selection[0] of each clone is the candidate pushed in SimulateEachSingleSelection. It is
        // an entity of the original context, so the result can be applied there.
        List<SelSimEntry> allAttackResults = selectionSimResults.ConvertAll((r) => new SelSimEntry(r, attackerInst, r.Selection[0] as CardInstance));
        // Sorted highest utility first with the same truncated comparison as the plan table, so
        // index 0 is the best outcome.
        allAttackResults.Sort((u, v) => { return (int)(1000 * (v.utility - u.utility)); });

        // Choose best
        return allAttackResults[0].defenderInst;
    }

    private static List<BotSimContext> SimulateEachSingleSelection(BotSimContext botSimContext, CardInstance attackerInst, CardActionSelection selectionDefendersAll)
    {
        List<BotSimContext> results = new List<BotSimContext>(selectionDefendersAll.Count);
        selectionDefendersAll.ForEach((defenderInst) =>
        {
            // One clone per candidate keeps the outcomes independent of each other.
            BotSimContext simContext = botSimContext.Clone();

            // Add current selection to the current selection context.
            simContext.PushSelection();
            simContext.Selection.AddSelection(defenderInst);

            results.Add(simContext);

            // Proceed which with simulation of the resultant selection, on the clone's own copies
            // of both cards (the attacker's among the allies in play: a card just played is still
            // in the hand as well).
            CardInstance attackerSim = simContext.GetSimSide(attackerInst).ingame.Find((c) => c.Identity == attackerInst.Identity);
            // The defender is located in the clone by Identity, on the side given by its owner.
            Simulate(simContext, attackerSim, simContext.FindEntity(defenderInst.Identity, defenderInst.sideLogic.IsBot()));
        });

        return results;
    }

    public static void SimulateBestAttack(BotSimContext botSimContext, CardInstance botCardInst)
    {
        CardInstance bestTarget = GetBestTargetOfAttack(botSimContext, botCardInst);
        if (bestTarget != null)
        {
            // Runs on the context passed in, not on a clone, so the chosen attack changes the
            // caller's state.
            Simulate(botSimContext, botCardInst, bestTarget);
        }
    }
}
