/// <summary>
/// Handles the opening mulligan for both sides. For the bot (player 2) outside tutorials, the cards
/// chosen by its mulligan decision are swapped for random deck cards and then added back into the
/// deck at random. The bot's final mulligan goes straight into its hand. For player 1, entry
/// records the offered cards and reports them, and exit reports which offered cards were replaced
/// and each card in hand. AddMulliganCards deals mulliganCardCount cards, either at random or from
/// the top of the deck.
/// </summary>
public class StateSideMulligan_RedirectInput : StatePlayerMulligan_WithSendEvent
{
  protected override void EnterRedirectBot()
  {
    PlayerLogic player2 = CardGameLogic.Instance.Player2 as PlayerLogic;
    Util.Assert(player2.IsBot());
    BotVSBLogic botLogic = player2 as BotVSBLogic;
    Util.Assert(botLogic != null);
    player2.m_ShowMulligan.Value = false;
    if (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL)
    {
      System.Collections.Generic.List<CardInstance> cardsForForceSelect = botLogic.BotDecisionMulligan.Select();
      System.Collections.Generic.List<CardInstance> cardInstanceList = new System.Collections.Generic.List<CardInstance>();
      // Replacements are all drawn before the discarded cards go back, so a discarded card cannot
      // be redrawn into the same mulligan.
      for (int index = 0; index < player2.mulligan.Count; ++index)
      {
        CardInstance cardInstance = player2.mulligan[index];
        if (cardsForForceSelect.Contains(cardInstance))
        {
          cardInstanceList.Add(player2.mulligan[index]);
          player2.mulligan[index] = player2.deck.TakeRandom();
        }
      }
      cardInstanceList.ForEach(c => player2.deck.AddRandom(c));
    }
    player2.m_ShowMulligan.Value = false;
    player2.hand.AddAll(player2.mulligan);
  }

  protected override void ExitRedirectBot()
  {
    PlayerLogic player2 = CardGameLogic.Instance.Player2 as PlayerLogic;
    player2.mulligan.Clear();
    player2.m_cardsDrawCount = 1;
  }

  public override void EnterRedirectPlayer(StateContext stateContext)
  {
    PlayerLogic player1 = CardGameLogic.Instance.Player1 as PlayerLogic;
    this.Context<StateSideMulligan_Context>(stateContext).offered_cards.AddRange(player1.mulligan);
    Statistics.SendMulliganWindowEvent(Statistics.EventOpType.missionStepBeforeRedraw, CardGameLogic.Instance.battlePlayId, player1.mulligan);
    CardGameLogic.Instance.widget.Refresh(false);
  }

  public override void ExitRedirectPlayer(StateContext stateContext)
  {
    PlayerLogic player1 = CardGameLogic.Instance.Player1 as PlayerLogic;
    if (!player1.IsBot())
    {
      System.Collections.Generic.List<CardInstance> replaced = new System.Collections.Generic.List<CardInstance>();
      foreach (CardInstance cardInstance in this.Context<StateSideMulligan_Context>(stateContext).offered_cards)
      {
        // An offered card that is no longer in the mulligan counts as replaced; the event is sent
        // only when at least one card was replaced.
        if (!player1.mulligan.Contains(cardInstance))
          replaced.Add(cardInstance);
      }
      if (replaced.Count > 0)
        Statistics.SendMulliganWindowEvent(Statistics.EventOpType.missionStepRedrawCompleted, CardGameLogic.Instance.battlePlayId, replaced);
    }
    // Draw events are sent for player 1 whether or not it is a bot, with !IsBot() passed as the
    // second argument.
    foreach (CardInstance card in player1.hand.Items)
      Statistics.SendDrawCardEvent(card, !player1.IsBot(), false, -1);
    this.Context<StateSideMulligan_Context>(stateContext).offered_cards.Clear();
    player1.mulligan.Clear();
    player1.m_cardsDrawCount = 1;
  }

  public override void AddMulliganCards(PlayerLogic playerLogic)
  {
    for (int index = 0; index < CardGameLogic.Instance.CardGameAsset.mulliganCardCount; ++index)
    {
      // Tutorials, and assets with shuffleDecksAtStart off, deal from the top of the deck, so the
      // mulligan follows the deck order.
      CardInstance card = CardGameLogic.Instance.GameType != CardGameType.TUTORIAL && CardGameLogic.Instance.CardGameAsset.shuffleDecksAtStart ? playerLogic.deck.TakeRandom() : playerLogic.deck.PopTop();
      Util.Assert(card != null);
      playerLogic.mulligan.Add(card);
    }
    playerLogic.m_ShowMulligan.Value = true;
  }
}
