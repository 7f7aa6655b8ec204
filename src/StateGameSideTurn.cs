using UnityEngine;

public class StateGameSideTurn_Context : StateContext
{
	public SideLogic side;
	public bool winnerSet;

	public StateGameSideTurn_Context(StateMachineInstance stateMachineInstance_, StateBase originState_)
		: base(stateMachineInstance_, originState_)
	{
	}

	public override void OnReset()
	{
		base.OnReset();
		side = null;
		winnerSet = false;
	}
}

/// <summary>
/// Game state for one side's turn: the first entry gives the turn to the first player, each later
/// one to the other side. While it lasts it steps the side's turn machine and card machine, and it
/// ends the battle as soon as a side has no living character.
/// </summary>
[CreateAssetMenu(fileName = "StateGameSideTurn", menuName = "State Machine/CardGame/Game/StateGameSideTurn")]
public class StateGameSideTurn : StateBase
{
	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState(stateContext);
		StateGameSideTurn_Context context = Context<StateGameSideTurn_Context>(stateContext);
		CardGameLogic cardGameLogic = CardGameLogic.Instance;
		if (context.side == null)
		{
			context.side = cardGameLogic.IsFirst(cardGameLogic.Player1) ? cardGameLogic.Player1 : cardGameLogic.Player2;
		}
		else
		{
			context.side = cardGameLogic.GetOtherPlayer(context.side);
		}
		context.side.Enter();
	}

	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState(stateContext);
		StateGameSideTurn_Context context = Context<StateGameSideTurn_Context>(stateContext);
		CardGameLogic cardGameLogic = CardGameLogic.Instance;
		if (context.winnerSet)
		{
			return;
		}
		foreach (SideLogic side in new SideLogic[] { cardGameLogic.Player1, cardGameLogic.Player2 })
		{
			if (!side.IsAnyCharacterAlive())
			{
				context.winnerSet = true;
				cardGameLogic.GameTypeObject.SetWinner(cardGameLogic.GetOtherPlayer(side).SideType);
				return;
			}
		}
		context.side.stateMachineInstance.UpdateState();
		context.side.cardMachineLogic.Update();
	}

	public override void OnExitState(StateContext stateContext)
	{
		StateGameSideTurn_Context context = Context<StateGameSideTurn_Context>(stateContext);
		if (context.side.IsCurrent())
		{
			context.side.Exit();
		}
		context.side.stateMachineInstance.Reset();
		base.OnExitState(stateContext);
	}

	public override StateContext CreateContext(StateMachineInstance stateMachineInstance)
	{
		return new StateGameSideTurn_Context(stateMachineInstance, this);
	}
}
