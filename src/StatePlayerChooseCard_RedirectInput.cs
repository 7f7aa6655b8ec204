/// <summary>
/// Lets the bot answer a card choice by selecting a random one of the offered selectables. Entry
/// and exit both check that the current player is the VSBOT or tutorial bot, and entry also asserts
/// that at least one selectable is offered.
/// </summary>
public class StatePlayerChooseCard_RedirectInput : StateCardPlayerManualChooseTarget_WithSendEvent
{
  protected override void EnterBotRedirect(System.Collections.Generic.List<UISelectable> selectables)
  {
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT && sideLogicPlayer.SideType == SideType.BOT_VSB || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && sideLogicPlayer.SideType == SideType.BOT_TUT);
    Util.Assert(selectables.Count > 0);
    UISelectable randomElement = RandomUtil.RandomElement<UISelectable>(selectables);
    randomElement.OnSelect();
  }

  protected override void ExitBotRedirect()
  {
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT && sideLogicPlayer.SideType == SideType.BOT_VSB || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && sideLogicPlayer.SideType == SideType.BOT_TUT);
  }
}
