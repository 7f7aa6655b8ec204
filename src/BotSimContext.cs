/*
 * Holds the simulated game state for bot look-ahead: one BotSimSide for the player and one for the
 * bot. It also keeps a stack of acting cards, whose top is the source for CURRENT_ENTITY targets
 * and drain, and a stack of target selections whose top is read through Selection. Sides are named
 * relative to the actor: GetSimSide maps CURRENT or OTHER plus currentIsBot onto bot or player.
 * Clone copies both sides and the acting stack but starts with no selections, so a selection must
 * be pushed before Selection is read. ComputeUtility scores a state as bot utility minus player
 * utility.
 */
using System.Collections.Generic;

public class BotSimContext
{
    public BotSimSide player;

    public BotSimSide bot;

    public Stack<CardInstance> current;

    public List<CardActionSelection> selections;

    public List<CardInstance> forcedSelections;

    public static BotSimContext Create(BotVSBLogic botLogic, PlayerLogic playerLogic, BotDecision botPlayCardDecision)
    {
        BotSimContext botSimContext = new BotSimContext();
        botSimContext.player = BotSimSide.Create(playerLogic, false);
        botSimContext.bot = BotSimSide.Create(botLogic, true);
        botSimContext.current = new Stack<CardInstance>();
        botSimContext.selections = new List<CardActionSelection>();
        botSimContext.forcedSelections = new List<CardInstance>();
        return botSimContext;
    }

    /// <summary>
    /// Looks the Identity up on one side only: its hand, then board, then encounters, then
    /// character.
    /// </summary>
    public CardInstance FindEntity(int cardIdentity, bool isBot)
    {
        BotSimSide botSimSide = (!isBot) ? this.player : this.bot;
        return botSimSide.FindCard(cardIdentity);
    }

    /// <summary>
    /// Positive values favour the bot; both sides use the same weights.
    /// </summary>
    public float ComputeUtility()
    {
        return this.bot.ComputeUtility() - this.player.ComputeUtility();
    }

    public BotSimContext Clone()
    {
        return new BotSimContext
        {
            player = this.player.Clone(),
            bot = this.bot.Clone(),
            current = new Stack<CardInstance>(this.current),
            selections = new List<CardActionSelection>(),
            forcedSelections = new List<CardInstance>()
        };
    }

    public void Add(CardInstance cardInst, bool isBot, CardTarget cardTarget)
    {
        Util.Assert(cardInst != null);
        BotSimSide botSimSide = (!isBot) ? this.player : this.bot;
        botSimSide.Add(cardInst, cardTarget);
    }

    public void Remove(CardInstance cardInst, bool isBot)
    {
        BotSimSide botSimSide = (!isBot) ? this.player : this.bot;
        botSimSide.Remove(cardInst);
    }

    /// <summary>
    /// Appends to the given selection without clearing it. BOTH recurses for CURRENT and then
    /// OTHER, and excludeCurrent drops entInst only when one is given.
    /// </summary>
    public void CollectBotSideTargets(CardActionSelection selection, SideType sideType, EntityInstance entInst, bool currentIsBot, CardTarget targetType, CardSubType targetSubType, bool excludeCurrent)
    {
        Util.Assert(sideType == SideType.BOTH || sideType == SideType.CURRENT || sideType == SideType.OTHER);
        if (sideType == SideType.BOTH)
        {
            this.CollectBotSideTargets(selection, SideType.CURRENT, entInst, currentIsBot, targetType, targetSubType, excludeCurrent);
            this.CollectBotSideTargets(selection, SideType.OTHER, entInst, currentIsBot, targetType, targetSubType, excludeCurrent);
        }
        else
        {
            BotSimSide simSide = this.GetSimSide(sideType, currentIsBot);
            simSide.CollectBotSideTargets(this, selection, targetType, targetSubType);
        }
        if (excludeCurrent && entInst != null)
        {
            selection.Remove(entInst);
        }
    }

    public void PushSelection()
    {
        this.selections.Add(new CardActionSelection());
    }

    /// <summary>
    /// Popping with no selection is ignored.
    /// </summary>
    public void PopSelection()
    {
        if (this.selections.Count > 0)
        {
            this.selections.RemoveAt(this.selections.Count - 1);
        }
    }

    /// <summary>
    /// Throws if no selection has been pushed, since the list index would be -1.
    /// </summary>
    public CardActionSelection Selection
    {
        get
        {
            return this.selections[this.selections.Count - 1];
        }
    }

    public void AddSimSelection(CardInstance cardInstSim)
    {
        Util.Assert(cardInstSim != null);
        // The card must be one of this context's own objects, matched by reference or list
        // membership. A card from the live game or from another clone fails the assert.
        Util.Assert(object.ReferenceEquals(this.bot.character, cardInstSim) || this.bot.hand.Contains(cardInstSim) || this.bot.ingame.Contains(cardInstSim) || this.bot.ingameEnc.Contains(cardInstSim) || object.ReferenceEquals(this.player.character, cardInstSim) || this.player.hand.Contains(cardInstSim) || this.player.ingame.Contains(cardInstSim) || this.player.ingameEnc.Contains(cardInstSim));
        this.forcedSelections.Add(cardInstSim);
    }

    public BotSimSide GetSimSide(SideType sideType, bool currentIsBot)
    {
        Util.Assert(sideType == SideType.CURRENT || sideType == SideType.OTHER);
        // Parsed as (sideType != CURRENT) != currentIsBot. CURRENT with a bot actor gives false !=
        // true, so the bot side; OTHER with a bot actor gives true != true, so the player side.
        return (sideType != SideType.CURRENT != currentIsBot) ? this.bot : this.player;
    }

    /// <summary>
    /// Returns the side that owns the card, based on its sideLogic.
    /// </summary>
    public BotSimSide GetSimSide(CardInstance cardInst)
    {
        return this.GetSimSideCurrent(cardInst);
    }

    public BotSimSide GetSimSideCurrent(CardInstance cardInst)
    {
        return this.GetSimSide(SideType.CURRENT, cardInst.sideLogic.IsBot());
    }

    public BotSimSide GetSimSideOther(CardInstance cardInst)
    {
        return this.GetSimSide(SideType.OTHER, cardInst.sideLogic.IsBot());
    }
}
