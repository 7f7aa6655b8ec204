/// <summary>
/// Fills in the current card action's target selection without player input, then hands over to the
/// base state. Automatic choose types collect their targets from the game. A manual type takes the
/// first queued forced target and removes it from the queue. The played-action count rises when
/// there is no target selection or the resulting selection is done.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "StateCardAutoChooseTarget", menuName = "State Machine/CardGame/Card/StateCardAutoChooseTarget")]
public class StateCardAutoChooseTarget : StateCardAutoChooseTarget_WithSendEvent
{
  public override void OnEnterState(StateContext stateContext)
  {
    Util.Assert(CardMachineLogic.Current.CurrentAction != null);
    CardActionTargetSelection actionTargetSelection = CardMachineLogic.Current.CurrentActionTargetSelection;
    if (actionTargetSelection != null)
    {
      if (actionTargetSelection.chooseType != ChooseType.MANUAL)
      {
        CardActionSelection actionSelection = new CardActionSelection();
        CardGameLogic.Instance.CollectTargets(actionSelection, actionTargetSelection.targetSide, CardGameLogic.Instance.CurrentCard, actionTargetSelection.target, actionTargetSelection.chooseType, actionTargetSelection.targetSubType, actionTargetSelection.excludeCurrent);
        CardMachineLogic.Current.selection = actionSelection;
      }
      else if (CardGameLogic.Instance.SideLogic.CurrentForcedTargets.Count > 0)
      {
        CardActionSelection actionSelection = new CardActionSelection();
        actionSelection.AddSelection(CardGameLogic.Instance.SideLogic.CurrentForcedTargets[0]);
        CardGameLogic.Instance.SideLogic.CurrentForcedTargets.RemoveAt(0);
        CardMachineLogic.Current.selection = actionSelection;
      }
    }
    if (CardMachineLogic.Current.CurrentActionTargetSelection == null || CardMachineLogic.Current.selection != null && CardMachineLogic.Current.selection.IsDone())
      CardMachineLogic.Current.IncPlayedActionCount();
    base.OnEnterState(stateContext);
  }
}
