/// <summary>
/// Simulates a card action that changes or resets one attribute on every entity in the context's
/// current selection, on the simulated sides rather than the live game. SimulateAction copies the
/// action's fields into locals; for a modify action it gets the unsigned amount from GetValue.
/// GetValue may count allies through EvalStat or convert another attribute of a character. The
/// change is applied per entity, then damage triggers run, spent entities are removed, and overheal
/// and bonus max mana go into SimStats for utility scoring. The acting card must be on top of
/// botSimContext.current and a selection must already have been pushed.
/// </summary>
public class BotSimCardAction_CardActionModAtt
{
    /// <summary>
    /// Counts living allies in the ingame list of the given side, filtered by subtype when one is
    /// given. ALLY_SPAWNED_THIS_TURN keeps only those whose WasSpawnedThisTurn is true. Any other
    /// stat warns and counts as 0.
    /// </summary>
    static int EvalStat(BotSimContext botSimContext, bool currentIsBot, SideType sideType, GameStatType statType, CardSubType cardSubType)
    {
        if (statType == GameStatType.ALLY_COUNT_NOW)
        {
            CardActionSelection cardActionSelection = new CardActionSelection();
            // INGAME_ACTIVE collects the side's ingame list filtered by IsAlive; a BOTH side sums
            // both players' allies.
            botSimContext.CollectBotSideTargets(cardActionSelection, sideType, null, currentIsBot, CardTarget.INGAME_ACTIVE, cardSubType, false);
            return cardActionSelection.Count;
        }
        if (statType == GameStatType.ALLY_SPAWNED_THIS_TURN)
        {
            CardActionSelection cardActionSelection = new CardActionSelection();
            botSimContext.CollectBotSideTargets(cardActionSelection, sideType, null, currentIsBot, CardTarget.INGAME_ACTIVE, cardSubType, false);
            return Util.CountAll<CardInstance>(cardActionSelection.targetCards, delegate (CardInstance ci)
            {
                return ci.WasSpawnedThisTurn();
            });
        }
        Util.WarnUnimplemented();
        return 0;
    }

    /// <summary>
    /// Returns the unsigned size of the change; SimulateAction applies the sign.
    /// </summary>
    static int GetValue(CardActionModAtt cardActionMod, ValueType valueType, BotSimContext botSimContext, bool currentIsBot)
    {
        if (valueType == ValueType.DIRECT)
        {
            return cardActionMod.value;
        }
        if (valueType == ValueType.FROM_STAT)
        {
            return BotSimCardAction_CardActionModAtt.EvalStat(botSimContext, currentIsBot, cardActionMod.valueStat.sideTarget, cardActionMod.valueStat.statId, cardActionMod.targetSubType);
        }
        if (valueType == ValueType.CONVERT_ATT)
        {
            CardActionSelection cardActionSelection = new CardActionSelection();
            // A CHARACTER target adds the side's character only while it is alive, so the assert
            // expects exactly one living character to read from.
            botSimContext.CollectBotSideTargets(cardActionSelection, cardActionMod.valueStat.sideTarget, null, currentIsBot, CardTarget.CHARACTER, CardSubType.NONE, false);
            Util.Assert(cardActionSelection.Count == 1);
            AttributeInstance attributeInstance = cardActionSelection[0].FindAttribute(cardActionMod.sourceAttribute);
            if (attributeInstance == null)
            {
                return 0;
            }
            // Integer division truncates: a source attribute of 7 at sourceRate 2 gives 3.
            // sourceRate must be non-zero, or the division throws.
            int convertedValue = attributeInstance.Value / cardActionMod.sourceRate;
            return convertedValue;
        }
        else
        {
            Util.Assert(false);
        }
        // Reached only after the failed assert for an unhandled value type; falls back to the raw
        // value.
        return cardActionMod.value;
    }

    public static void SimulateAction(BotSimContext botSimContext, CardAction cardAction, bool currentIsBot)
    {
        // These defaults leave targetAtt at NONE for an action of neither type, so the method
        // returns at the NONE check below without changing anything.
        SideType sideType = SideType.NONE;
        CardTarget cardTarget = CardTarget.NONE;
        CardSubType cardSubType = CardSubType.NONE;
        AttType targetAtt = AttType.NONE;
        TimeScope targetModTimeScope = TimeScope.END_GAME;
        ModificationType targetModType = ModificationType.VALUE_DELTA;
        float targetDelta = 0f;
        AttSign attSign = AttSign.NONE;
        if (cardAction is CardActionModAtt)
        {
            CardActionModAtt cardActionModAtt = cardAction as CardActionModAtt;
            targetAtt = cardActionModAtt.targetAttribute;
            cardSubType = cardActionModAtt.targetSubType;
            attSign = cardActionModAtt.modSign;
            // Any sign other than POSITIVE counts as negative: a NEGATIVE action with value 3
            // gives a delta of -3.
            targetDelta = ((cardActionModAtt.modSign == AttSign.POSITIVE) ? 1f : -1f) * BotSimCardAction_CardActionModAtt.GetValue(cardActionModAtt, cardActionModAtt.valueType, botSimContext, currentIsBot);
            targetModTimeScope = cardActionModAtt.timeScope;
            targetModType = cardActionModAtt.typeModfication;
            cardTarget = cardActionModAtt.target;
            sideType = cardActionModAtt.targetSide;
        }
        if (cardAction is CardActionResetAtt)
        {
            CardActionResetAtt cardActionResetAtt = cardAction as CardActionResetAtt;
            targetAtt = cardActionResetAtt.targetAttribute;
            cardSubType = cardActionResetAtt.targetSubType;
            // A reset carries no amount; the effect depends only on modType, applied with a zero
            // delta.
            targetDelta = 0f;
            attSign = AttSign.NONE;
            targetModTimeScope = TimeScope.END_GAME;
            targetModType = cardActionResetAtt.modType;
            cardTarget = cardActionResetAtt.target;
            sideType = cardActionResetAtt.targetSide;
        }
        // A RANDOM attribute goes ahead only if every selected entity can pay the amount; if one
        // cannot, the whole action is dropped.
        if (targetAtt == AttType.RANDOM && !botSimContext.Selection.TrueForAll((EntityInstance ci) => ci.CanConsumeAttribute(AttType.RANDOM, targetDelta)))
        {
            targetAtt = AttType.NONE;
        }
        if (targetAtt == AttType.NONE)
        {
            return;
        }
        if (botSimContext.Selection.Count <= 0)
        {
            return;
        }
        // Overheal is tracked only for positive health changes.
        bool shouldCheckOvervalue = targetAtt == AttType.HEALTH && attSign == AttSign.POSITIVE;
        botSimContext.Selection.ForEach(delegate (EntityInstance ei)
        {
            Util.Assert(ei != null);
            if (ei != null)
            {
                AttType targetAt = targetAtt;
                if (targetAt == AttType.RANDOM)
                {
                    // Each entity picks its own concrete attribute, with the delta truncated to an
                    // int.
                    targetAt = CardTools.ChooseRandomConsumableStatAttr(ei as CharacterInstance, (int)targetDelta, true);
                }
                Util.Assert(targetAt != AttType.NONE);
                // appliedChange is the change the entity actually took, which may differ from
                // targetDelta; the overheal and drain steps below depend on it.
                float appliedChange = ei.AddAttrModficationChange(targetAt, botSimContext.current, cardAction, targetModTimeScope, targetModType, targetDelta);
                if (shouldCheckOvervalue && ei.playableType == PlayableType.CHARACTER)
                {
                    Util.Assert(ei.sideLogic != null);
                    BotSimSide currentSide = botSimContext.GetSimSide(SideType.CURRENT, ei.sideLogic.IsBot());
                    // Half the requested heal, minus what was applied, counts as overheal: a heal
                    // of 4 that applies 1 gives -1 + 2 = 1. A full heal of 4 gives -2, which is
                    // clamped to 0.
                    float overheal = -appliedChange + targetDelta * 0.5f;
                    currentSide.simStats.overhealCharacter += ((overheal <= 0f) ? 0f : overheal);
                }
                if (targetAt == AttType.HEALTH && targetDelta < 0f)
                {
                    Util.Assert(botSimContext.current.Count > 0);
                    // When the acting card has drain and damage landed, its own side's character
                    // gains the amount removed: an appliedChange of -3 adds +3.
                    if (botSimContext.current.Peek().HasDrain() && appliedChange < 0f)
                    {
                        BotSimSide drainSide = botSimContext.GetSimSide(botSimContext.current.Peek());
                        drainSide.character.AddAttrModfication(targetAtt, botSimContext.current.Peek(), cardAction, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -appliedChange);
                    }
                }
            }
        });
        // All TAKE_DAMAGE and WHEN_DESTROYED triggers run before any removal, so the triggers
        // still find every damaged entity on the board.
        if (targetAtt == AttType.HEALTH && attSign == AttSign.NEGATIVE)
        {
            botSimContext.Selection.ForEach(delegate (EntityInstance ei)
            {
                CardInstance card = ei as CardInstance;
                BotSimCardAction.Simulate(botSimContext, ActionPoint.TAKE_DAMAGE, card);
                // Health is read again after the TAKE_DAMAGE triggers, which may have changed it.
                if (ei.FindAttribute(AttType.HEALTH).Value <= 0)
                {
                    BotSimCardAction.Simulate(botSimContext, ActionPoint.WHEN_DESTROYED, card);
                }
            });
            botSimContext.Selection.ForEach(delegate (EntityInstance ei)
            {
                if (ei.FindAttribute(AttType.HEALTH).Value <= 0)
                {
                    CardInstance cardInst = ei as CardInstance;
                    // Remove only clears the hand and board lists, so a dead character stays and
                    // is scored as dead in ComputeUtility.
                    botSimContext.Remove(cardInst, ei.sideLogic.IsBot());
                }
            });
        }
        // Encounters whose charges ran out are removed without firing any triggers.
        if (targetAtt == AttType.CHARGES_ENC && attSign == AttSign.NEGATIVE)
        {
            botSimContext.Selection.ForEach(delegate (EntityInstance ei)
            {
                if (ei.FindAttribute(AttType.CHARGES_ENC).Value <= 0)
                {
                    CardInstance cardInst = ei as CardInstance;
                    botSimContext.Remove(cardInst, ei.sideLogic.IsBot());
                }
            });
        }
        // A bonus max-mana gain on the acting side is credited to the context's bot side.
        if (targetAtt == AttType.MANA && attSign == AttSign.POSITIVE && sideType == SideType.CURRENT && targetModType == ModificationType.MAX_VALUE_DELTA)
        {
            BotSimSide bot = botSimContext.bot;
            bot.simStats.bonusMaxMana += targetDelta;
        }
    }
}
