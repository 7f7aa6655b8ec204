/// <summary>
/// Simulates a summon by picking one random card from summonables and creating an instance of it
/// for the acting side. An ability runs only its INSTANT triggers. An ally or encounter goes onto
/// the board only while its list is under the game's limit, then runs SUMMON (ally) or ENTER_INGAME
/// (encounter), followed by START_TURN and END_TURN. A full board, or any other card type, adds one
/// to overSummonPenalty, which ComputeUtility punishes.
/// </summary>
public class BotSimCardAction_CardActionSummon
{
    public static void SimulateAction(BotSimContext botSimContext, CardActionSummon cardActionSummon, bool currentIsBot)
    {
        Util.Assert(cardActionSummon.summonables.Count > 0);
        if (cardActionSummon.summonables.Count <= 0)
        {
            return;
        }
        BotSimSide simSide = botSimContext.GetSimSide(SideType.CURRENT, currentIsBot);
        CardAsset cardAsset = RandomUtil.RandomElement<CardAsset>(cardActionSummon.summonables);
        Util.Assert(cardAsset != null);
        if (cardAsset == null)
        {
            return;
        }
        CardInstance cardInstance = cardAsset.CreateInstance(simSide.sideLogic, -1999999);
        if (cardInstance.asset.cardType == CardType.ABILITY)
        {
            BotSimCardAction.Simulate(botSimContext, ActionPoint.INSTANT, cardInstance);
        }
        else if ((cardInstance.asset.cardType == CardType.ALLY && simSide.ingame.Count < CardGameLogic.Instance.CardGameAsset.playerInGameMaxCardCount) || (cardInstance.asset.cardType == CardType.ENCOUNTER && simSide.ingameEnc.Count < CardGameLogic.Instance.CardGameAsset.playerInGameEncountersMaxCardCount))
        {
            botSimContext.Add(cardInstance, currentIsBot, CardTarget.INGAME);
            if (cardInstance.asset.cardType == CardType.ALLY)
            {
                BotSimCardAction.Simulate(botSimContext, ActionPoint.SUMMON, cardInstance);
            }
            else
            {
                BotSimCardAction.Simulate(botSimContext, ActionPoint.ENTER_INGAME, cardInstance);
            }
            BotSimCardAction.Simulate(botSimContext, ActionPoint.START_TURN, cardInstance);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.END_TURN, cardInstance);
        }
        else
        {
            // Each failed summon adds 1, so two failures give a penalty of 2.
            simSide.simStats.overSummonPenalty += 1f;
        }
    }
}
