/// <summary>
/// Answers a manual target choice for the bot side by selecting one of the offered selectables. A
/// card queued as a forced selection on the bot's play-card decision is picked by matching
/// identity. With no queued card, or no matching selectable, a random selectable is used instead.
/// Exit only checks that the current player is a bot in the expected game type.
/// </summary>
public class StateCardPlayerManualChooseTarget_RedirectInput : StateCardPlayerManualChooseTarget_WithSendEvent
{
  protected override void EnterBotRedirect(System.Collections.Generic.List<UISelectable> selectables)
  {
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    // When nothing is offered, no selection is made and the forced queue is left untouched.
    if (selectables.Count > 0)
    {
      Util.Assert(sideLogicPlayer.IsBot());
      Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT && sideLogicPlayer.SideType == SideType.BOT_VSB || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && sideLogicPlayer.SideType == SideType.BOT_TUT);
      CardInstance cardInstance = (sideLogicPlayer as BotVSBLogic).BotDecisionPlayCard.DequeForceSelection();
      if (cardInstance != null)
      {
        UISelectable forcedSelectable = selectables.Find(sel => CardTools.GetCardFromSelectable(sel).Identity == cardInstance.Identity);
        if (forcedSelectable != null)
        {
          forcedSelectable.OnSelect();
        }
        else
        {
          Util.Assert(false, "Missed forced selection for card" + cardInstance.GetDisplayName());
          RandomUtil.RandomElement<UISelectable>(selectables).OnSelect();
        }
      }
      else
        RandomUtil.RandomElement<UISelectable>(selectables).OnSelect();
    }
  }

  protected override void ExitBotRedirect()
  {
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT && sideLogicPlayer.SideType == SideType.BOT_VSB || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && sideLogicPlayer.SideType == SideType.BOT_TUT);
  }
}
