/// <summary>
/// Per-instance state for the bot play-card redirect: the transport in progress and the flag
/// transports set when their move is finished. OnReset clears both.
/// </summary>
public class StatePlayerPlayCardInput_RedirectInput_Context : StateContext
{
  public bool done;
  public BotCardTransport botCardTransport;

  public StatePlayerPlayCardInput_RedirectInput_Context(
    StateMachineInstance perentStateMachineInstance,
    StateBase stateData)
    : base(perentStateMachineInstance, stateData)
  {
  }

  public override void OnReset()
  {
    base.OnReset();
    this.done = false;
    this.botCardTransport = null;
  }
}
