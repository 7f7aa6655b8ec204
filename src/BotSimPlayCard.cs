/// <summary>
/// Simulates the bot playing one card, and always puts it on the bot side. The card is pushed onto
/// current for the whole play so its actions see it as the acting entity, then popped at the end.
/// Allies and encounters are placed and run ENTER_INGAME, START_TURN and END_TURN; an ally with
/// quickness also simulates its best attack first. Abilities and actions run only INSTANT.
/// </summary>
public class BotSimPlayCard
{
    public static void Simulate(BotSimContext botSimContext, CardInstance botCardInst)
    {
        Util.Assert(botCardInst != null);
        botSimContext.current.Push(botCardInst);
        if (botCardInst.asset.cardType == CardType.ALLY)
        {
            CardAllyAsset cardAllyAsset = botCardInst.asset as CardAllyAsset;
            botSimContext.Add(botCardInst, true, CardTarget.INGAME);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.ENTER_INGAME, botCardInst);
            if (cardAllyAsset.hasQuickness)
            {
                BotSimAllyAttack.SimulateBestAttack(botSimContext, botCardInst);
            }
            BotSimCardAction.Simulate(botSimContext, ActionPoint.START_TURN, botCardInst);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.END_TURN, botCardInst);
        }
        else if (botCardInst.asset.cardType == CardType.ENCOUNTER)
        {
            botSimContext.Add(botCardInst, true, CardTarget.INGAME);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.ENTER_INGAME, botCardInst);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.START_TURN, botCardInst);
            BotSimCardAction.Simulate(botSimContext, ActionPoint.END_TURN, botCardInst);
        }
        else if (botCardInst.asset.cardType == CardType.ABILITY || botCardInst.asset.cardType == CardType.ACTION)
        {
            BotSimCardAction.Simulate(botSimContext, ActionPoint.INSTANT, botCardInst);
        }
        else
        {
            Util.Assert(false);
        }
        // Must balance the push above, so the caller's acting card is back on top.
        botSimContext.current.Pop();
    }
}
