/// <summary>
/// Runs the bot's card play while input is redirected. On entry it asks the bot's play-card
/// decision for a plan. It builds the matching transport for an ally attack, a hand card or a hero
/// ability, and ends the turn when there is no plan or the plan is to do nothing. Each update
/// advances the transport until the context's done flag is set, and exit ends the transport and
/// drops it. The transport and the flag live in a per-instance context that this state creates.
/// </summary>
public class StatePlayerPlayCardInput_RedirectInput : StatePlayerPlayCardInput_WithSendEvent
{
  /// <summary>
  /// Pointer step per update, handed to every transport in the same units as widget positions; it
  /// also serves as their arrival tolerance.
  /// </summary>
  public float botDragFrame = 20f;

  public override void OnInit(StateMachine stateMachine, StateContext stateContext)
  {
    base.OnInit(stateMachine, stateContext);
    // The context is reset right after init, so done is false and no transport is held, which the
    // entry asserts require.
    stateContext.OnReset();
  }

  protected override void EnterBotRedirect(StateContext stateContext)
  {
    StatePlayerPlayCardInput_RedirectInput_Context specificContext = this.Context<StatePlayerPlayCardInput_RedirectInput_Context>(stateContext);
    Util.Assert(specificContext.botCardTransport == null);
    Util.Assert(!specificContext.done);
    specificContext.botCardTransport = null;
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL);
    Util.Assert(sideLogicPlayer.SideType == SideType.BOT_VSB || sideLogicPlayer.SideType == SideType.BOT_TUT);
    BotVSBLogic botLogic = sideLogicPlayer as BotVSBLogic;
    BotAttackPlan forcedPlan = botLogic.BotDecisionPlayCard.Select();
    if (forcedPlan != null)
    {
      // Accepts a DO_NOTHING plan, an ally attack that is playable as a manual attack, or any plan
      // whose source is playable as a generic play.
      Util.Assert(forcedPlan.Attack == BotAttackPlan.AttackType.DO_NOTHING || forcedPlan.Attack == BotAttackPlan.AttackType.ALLY_ATTACK && botLogic.CanPlayCard(forcedPlan.source, SideLogic.PlayCardPurpose.MANUAL_ATTACK) == SideLogic.PlayCardStatus.OK || botLogic.CanPlayCard(forcedPlan.source, SideLogic.PlayCardPurpose.GENERIC) == SideLogic.PlayCardStatus.OK);
      if (forcedPlan.Attack == BotAttackPlan.AttackType.ALLY_ATTACK)
        specificContext.botCardTransport = new BotCardTransportAllyAttack(specificContext, botLogic, forcedPlan, this.botDragFrame);
      else if (forcedPlan.Attack == BotAttackPlan.AttackType.CARD_PLAY)
        specificContext.botCardTransport = new BotCardTransportPlayHandCard(specificContext, botLogic, forcedPlan, this.botDragFrame);
      else if (forcedPlan.Attack == BotAttackPlan.AttackType.HERO_ABILITY)
        specificContext.botCardTransport = new BotCardTransportUseAbility(specificContext, botLogic, forcedPlan, this.botDragFrame);
      else if (forcedPlan.Attack == BotAttackPlan.AttackType.DO_NOTHING)
        sideLogicPlayer.ManualEndTurn();
      else
        Util.Assert(false);
    }
    else
      sideLogicPlayer.ManualEndTurn();
    // Start runs only when a transport was created. When the turn was ended instead,
    // botCardTransport stays null and Update never drives anything.
    if (specificContext.botCardTransport != null)
      specificContext.botCardTransport.Start();
    // No transport's Start sets done, so clearing it here leaves every new move running until its
    // Update finishes it.
    specificContext.done = false;
  }

  protected override void ExitBotRedirect(StateContext stateContext)
  {
    StatePlayerPlayCardInput_RedirectInput_Context specificContext = this.Context<StatePlayerPlayCardInput_RedirectInput_Context>(stateContext);
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    Util.Assert(sideLogicPlayer.IsBot());
    Util.Assert(CardGameLogic.Instance.GameType == CardGameType.VSBOT && sideLogicPlayer.SideType == SideType.BOT_VSB || CardGameLogic.Instance.GameType == CardGameType.TUTORIAL && sideLogicPlayer.SideType == SideType.BOT_TUT);
    if (specificContext.botCardTransport != null)
    {
      specificContext.botCardTransport.End();
      specificContext.botCardTransport = null;
    }
    specificContext.done = false;
  }

  public override void OnUpdateState(StateContext stateContext)
  {
    base.OnUpdateState(stateContext);
    StatePlayerPlayCardInput_RedirectInput_Context context = this.Context<StatePlayerPlayCardInput_RedirectInput_Context>(stateContext);
    PlayerLogic sideLogicPlayer = CardGameLogic.Instance.SideLogicPlayer;
    // Updates stop while the current player is not a bot, the transport has finished, the turn is
    // ending or no transport exists.
    if (!sideLogicPlayer.IsBot() || context.done || sideLogicPlayer.m_bShouldEndTurn || context.botCardTransport == null)
      return;
    context.botCardTransport.Update();
  }

  public override StateContext CreateContext(StateMachineInstance stateMachineInstance)
  {
    return new StatePlayerPlayCardInput_RedirectInput_Context(stateMachineInstance, this);
  }
}
