/*
 * Replays a card's scripted actions on a BotSimContext for one trigger point. Simulate pushes the
 * card as the current source and runs each of its actions set for that ActionPoint. A
 * target-selection action first builds a selection frame. That frame holds either every matching
 * target, or one target picked by simulating each candidate on a clone and ranking the clones by
 * ComputeUtility: the best one for a manual choice, the middle one for a random choice. The action
 * is then sent by type to its simulator, which reads the selection and the current source. Every
 * push made on the passed context is popped before the method returns.
 */
using System.Collections.Generic;
using BTAI;
using UnityEngine;

public class BotSimCardAction
{
    /// <summary>
    /// Pairs a candidate entity with the utility of the clone where it was applied.
    /// </summary>
    private class SelSimEntry
    {
        public EntityInstance entInst;  //reference only
        public BotSimContext context;
        public float utility;

        public SelSimEntry(BotSimContext context_, EntityInstance entInst_)
        {
            this.context = context_;
            this.entInst = entInst_;
            this.utility = context.ComputeUtility();
        }
    }

    /**
     * NOTE: Currently only usable for full plan selection simulation.
     * */
    public static void Simulate(BotSimContext botSimContext, ActionPoint actionPoint, CardInstance cardInst)
    {
        // Pushed so that action simulators can Peek the source card, as the convert simulator
        // does.
        botSimContext.current.Push(cardInst);

        List<CardAction> actions = cardInst.asset.Actions;
        for (int i = 0; i < actions.Count; i++)
        {
            CardAction action = actions[i];
            // Only actions for the requested trigger point run. NEVER actions are always skipped.
            if (action.actionPoint == ActionPoint.NEVER || action.actionPoint != actionPoint)
                continue;
            SimulateCollectTargets(botSimContext, action, cardInst);
        }

        botSimContext.current.Pop();
    }

    private static void SimulateCollectTargets(BotSimContext botSimContext, CardAction cardAction, CardInstance cardInst)
    {
        bool hasSelectionAction = false;
        if (cardAction is CardActionTargetSelection)
        {
            hasSelectionAction = true;
            CardActionTargetSelection choiceCardAction = cardAction as CardActionTargetSelection;
            // Opens a new selection frame for this action. Both exits below pop it.
            botSimContext.PushSelection();
            // Get list of targets first.
            if (choiceCardAction.chooseType == ChooseType.ALL)
            {
                // Choose-all: every matching target goes straight into the new frame.
                botSimContext.CollectBotSideTargets(botSimContext.Selection, choiceCardAction.targetSide, cardInst,
                   cardInst.sideLogic.IsBot(), choiceCardAction.target, choiceCardAction.targetSubType, choiceCardAction.excludeCurrent);
            }
            else if (choiceCardAction.chooseType == ChooseType.MANUAL || choiceCardAction.chooseType == ChooseType.RANDOM)
            {
                // Get a selection of targets first. It's important to record which list specific item refers to
                CardActionSelection targetsAll = new CardActionSelection();
                botSimContext.CollectBotSideTargets(targetsAll, choiceCardAction.targetSide, cardInst,
                    cardInst.sideLogic.IsBot(), choiceCardAction.target, choiceCardAction.targetSubType, choiceCardAction.excludeCurrent);

                // Determine which entry to be selected.
                EntityInstance selectedEntInst = null;
                // A choice is only needed when more than one target matches.
                if (targetsAll.Count > 1)
                {
                    if (cardAction == null)
                    {
                        Util.Assert(false);
                        selectedEntInst = RandomUtil.RandomElement(targetsAll.AsEntityList());
                    }
                    else
                    {
                        // Choose best targets;
                        bool temp = BotSimulation.isSimPlanLevel;
                        BotSimulation.isSimPlanLevel = false;
                        if (choiceCardAction.chooseType == ChooseType.RANDOM)
                        {
                            // A random choice is modelled by the median outcome rather than a
                            // random pick.
                            selectedEntInst = GetMiddleResultsSelection(botSimContext, targetsAll, cardAction, cardInst);
                        }
                        else if (choiceCardAction.chooseType == ChooseType.MANUAL)
                            selectedEntInst = GetBestResultsSelection(botSimContext, targetsAll, cardAction, cardInst);
                        BotSimulation.isSimPlanLevel = temp;
                    }
                }
                else
                {
                    // Weird.. that's not the purpose of MANY target
                    selectedEntInst = targetsAll.Count<=0?null:targetsAll[0];
                }

                // Add selection to sim context.
                if (selectedEntInst != null)
                {
                    botSimContext.Selection.AddSelection(selectedEntInst);
                    // Only manual choices made at plan level are recorded on the context.
                    if (BotSimulation.isSimPlanLevel && choiceCardAction.chooseType == ChooseType.MANUAL)
                    {
                        botSimContext.AddSimSelection(selectedEntInst as CardInstance);
                    }
                }
            }
            else
            {
                // Any other choose type selects nothing, so the empty-frame check below pops the
                // frame and skips the action.
                Util.WarnIllegal();
            }
        }

        // For some reason, there isn't anything selected.. so skip the specific action. <- NEVER or No target available. [NOTE: Sounds unlikely!!]
        if (hasSelectionAction && botSimContext.Selection.IsEmpty())
        {
            botSimContext.PopSelection();
            return;
        }

        // Actions that do not select targets run against whatever selection frame is already
        // current.
        SimulateSpecificAction(botSimContext, cardAction, cardInst.sideLogic.IsBot());

        if (hasSelectionAction)
        {
            botSimContext.PopSelection();
        }
    }

    private static void SimulateSpecificAction(BotSimContext botSimContext, CardAction cardAction, bool currentIsBot)
    {
        // ModAtt and ResetAtt share one simulator. Action types not matched in this chain change
        // nothing in the simulation.
        if (cardAction is CardActionModAtt || cardAction is CardActionResetAtt)
        {
            BotSimCardAction_CardActionModAtt.SimulateAction(botSimContext, cardAction, currentIsBot);
        }
        else if (cardAction is CardActionConvert)
        {
            BotSimCardAction_CardActionConvert.SimulateAction(botSimContext, cardAction as CardActionConvert, currentIsBot);
        }
        else if (cardAction is CardActionSummon)
        {
            BotSimCardAction_CardActionSummon.SimulateAction(botSimContext, cardAction as CardActionSummon, currentIsBot);
        }
        else if (cardAction is CardActionGetInHand)
        {
            BotSimCardAction_CardActionGetInHand.SimulateAction(botSimContext, cardAction as CardActionGetInHand, currentIsBot);
        }
        else if (cardAction is CardActionDestroyTarget)
        {
            BotSimCardAction_CardActionDestroyTarget.SimulateAction(botSimContext, cardAction as CardActionDestroyTarget, currentIsBot);
        }
        else if (cardAction is CardActionDrawCards)
        {
            BotSimCardAction_CardActionDrawCards.SimulateAction(botSimContext, cardAction as CardActionDrawCards, currentIsBot);
        }
    }

    /// <summary>
    /// Each candidate runs on its own clone. The clone keeps its pushed frame, so Selection[0] of
    /// each result is that candidate. The source card is pushed and popped on the clone only.
    /// </summary>
    public static List<BotSimContext> SimulateEachSingleSelection(BotSimContext botSimContext, CardActionSelection selectionAll, CardAction cardAction, CardInstance sourceCardInst)
    {
        List<BotSimContext> results = new List<BotSimContext>(selectionAll.Count);
        selectionAll.ForEach((entInst) =>
        {
            BotSimContext simContext = botSimContext.Clone();

            // Add current selection to the current selection context.
            simContext.PushSelection();
            simContext.Selection.AddSelection(entInst);

            results.Add(simContext);

            // Proceed which with simulation of the resultant selection.
            simContext.current.Push(sourceCardInst);
            SimulateSpecificAction(simContext, cardAction, sourceCardInst.sideLogic.IsBot());
            simContext.current.Pop();
        });

        return results;
    }

    public static EntityInstance GetBestResultsSelection(BotSimContext botSimContext, 
        CardActionSelection selectionAll, CardAction cardAction, CardInstance sourceCardInst)
    {
        // Callers must pass at least one candidate, because the result is read at index 0.
        Util.Assert(selectionAll.Count>0);

        List<BotSimContext> selectionSimResults = SimulateEachSingleSelection(botSimContext, selectionAll, cardAction, sourceCardInst);
        List<SelSimEntry> allAttackResults = selectionSimResults.ConvertAll((r) => new SelSimEntry(r, r.Selection[0]));
        // Sorted highest utility first, so index 0 is the best candidate.
        allAttackResults.Sort((u, v) => { return (int)(1000 * (v.utility - u.utility)); });

        // Choose best
        return allAttackResults[0].entInst;
    }

    public static EntityInstance GetMiddleResultsSelection(BotSimContext botSimContext, 
        CardActionSelection selectionAll, CardAction cardAction, CardInstance sourceCardInst)
    {
        Util.Assert(selectionAll.Count>0);

        List<BotSimContext> selectionSimResults = SimulateEachSingleSelection(botSimContext, selectionAll, cardAction, sourceCardInst);
        List<SelSimEntry> allAttackResults = selectionSimResults.ConvertAll((r) => new SelSimEntry(r, r.Selection[0]));
        allAttackResults.Sort((u, v) => { return (int)(1000 * (v.utility - u.utility)); });

        // Choose middle
        return allAttackResults[allAttackResults.Count/2].entInst;
    }
}
