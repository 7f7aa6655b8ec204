/*
 * Simulates putting a random card from the action's summonables into the acting side's hand and
 * counting it as a drawn card. If that side could legally play the card, it is taken out of the
 * hand again and played at once: an ally runs its summon, optional immediate attack and turn
 * triggers, an encounter runs its enter and turn triggers, and an ability runs its instant
 * actions. When the hand is already full, the over-summon penalty stat goes up instead.
 */
using System;
using System.Collections.Generic;
using BTAI;
using UnityEngine;

public class BotSimCardAction_CardActionGetInHand
{
    public static void SimulateAction(BotSimContext botSimContext, CardActionGetInHand cardActionGetInHand, bool currentIsBot)
    {
        // An empty summonables list asserts and then does nothing.
        Util.Assert(cardActionGetInHand.summonables.Count > 0);
        if (cardActionGetInHand.summonables.Count <= 0)
            return;

        BotSimSide currentSimSide = botSimContext.GetSimSide(SideType.CURRENT, currentIsBot);
        // The hand limit comes from the game asset. At the limit, the else branch below counts the
        // attempt as a penalty.
        if (currentSimSide.hand.Count < CardGameLogic.Instance.CardGameAsset.playerMaxInHandCards)
        {
            // The card is picked at random, so repeated simulations can differ.
            CardAsset asset = RandomUtil.RandomElement(cardActionGetInHand.summonables);
            Util.Assert(asset != null);
            if (asset == null)
                return;
            CardInstance cardInst = asset.CreateInstance(currentSimSide.sideLogic, -999999);
            botSimContext.Add(cardInst, currentIsBot, CardTarget.HAND);
            currentSimSide.simStats.drawnCards++;

            // Have to simulate if the card being pulled from inside can be played
            if (currentSimSide.sideLogic.CanPlayCard(cardInst, SideLogic.PlayCardPurpose.GENERIC) == SideLogic.PlayCardStatus.OK)
            {
                // Taken back out of the hand before being put into play.
                botSimContext.Remove(cardInst, cardInst.sideLogic.IsBot());

                // If we can play the new pulled in card:
                if (cardInst.asset.cardType == CardType.ALLY)
                {
                    // An ally is placed only while the board is below its maximum count.
                    if (currentSimSide.ingame.Count < CardGameLogic.Instance.CardGameAsset.playerInGameMaxCardCount)
                    {
                        botSimContext.Add(cardInst, currentIsBot, CardTarget.INGAME);
                        BotSimCardAction.Simulate(botSimContext, ActionPoint.SUMMON, cardInst);

                        CardAllyAsset ally = cardInst.asset as CardAllyAsset;
                        if (ally.hasQuickness)
                        {
                            // A quick ally attacks its best target right away, before the turn
                            // triggers are simulated.
                            BotSimAllyAttack.SimulateBestAttack(botSimContext, cardInst);
                        }

                        BotSimCardAction.Simulate(botSimContext, ActionPoint.START_TURN, cardInst);
                        BotSimCardAction.Simulate(botSimContext, ActionPoint.END_TURN, cardInst);
                    }
                }
                else if (cardInst.asset.cardType == CardType.ENCOUNTER)
                {
                    // Encounters have their own in-play limit, separate from the ally limit.
                    if (currentSimSide.ingameEnc.Count < CardGameLogic.Instance.CardGameAsset.playerInGameEncountersMaxCardCount)
                    {
                        botSimContext.Add(cardInst, currentIsBot, CardTarget.INGAME);
                        BotSimCardAction.Simulate(botSimContext, ActionPoint.ENTER_INGAME, cardInst);
                        BotSimCardAction.Simulate(botSimContext, ActionPoint.START_TURN, cardInst);
                        BotSimCardAction.Simulate(botSimContext, ActionPoint.END_TURN, cardInst);
                    }
                }
                else if (cardInst.asset.cardType == CardType.ABILITY)
                {
                    // Ability cards are not placed anywhere. Only their instant actions are
                    // simulated.
                    BotSimCardAction.Simulate(botSimContext, ActionPoint.INSTANT, cardInst);
                }
                else
                {
                    Util.Assert(false, "New card type?");
                }
            }
        }
        else
        {
            currentSimSide.simStats.overSummonPenalty++;
        }
    }
}
