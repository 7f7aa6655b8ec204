/*
 * Nests a machine inside a state: each parent instance gets its own child StateMachineInstance in
 * the state's context, started on enter, ticked on each parent update and stopped on exit. The
 * parent can see the child finish through IsRunning.
 */
using UnityEngine;

public class StateSubMachineContext : StateContext
{
	public StateSubMachineContext(StateMachineInstance parentStateMachineInstance, StateBase stateData) : base(parentStateMachineInstance, stateData)
	{
		// The base constructor has already run OnReset, so this only makes the empty starting
		// value explicit; CreateContext fills it in.
		subMachineInstance = null;
	}

	public override void OnReset()
	{
		base.OnReset ();
		// Resetting the parent context also resets the child's contexts, once the child has built
		// them.
		if (subMachineInstance != null)
		{
			subMachineInstance.ResetStateContexts ();
		}
	}

	public StateMachineInstance subMachineInstance;
}

// A state containing another state machine - don't forget to init it in order for it to work with minimal share of effort.
[CreateAssetMenu(fileName = "StateSubStateMachine", menuName = "State Machine/StateSubStateMachine", order = 0)]
public class StateSubStateMachine : StateBase
{
	public StateMachine subMachine;

	public ActionPoint actionPoint;

	public override void OnEnterState(StateContext stateContext)
	{
		base.OnEnterState (stateContext);
		// Each entry restarts the child from its initial state.
		Context<StateSubMachineContext> (stateContext).subMachineInstance.Init ();
	}

	public override void OnUpdateState(StateContext stateContext)
	{
		base.OnUpdateState (stateContext);
		Context<StateSubMachineContext> (stateContext).subMachineInstance.UpdateState ();
	}

	public override void OnExitState(StateContext stateContext)
	{
		base.OnExitState (stateContext);
		// Stop skips the child's exit hooks, so a child interrupted mid-state gets no OnExitState.
		Context<StateSubMachineContext> (stateContext).subMachineInstance.Stop ();
	}

	public override StateContext CreateContext(StateMachineInstance parentStateMachineInstance)
	{
		StateSubMachineContext stateSubContext = new StateSubMachineContext (parentStateMachineInstance, this);
		stateSubContext.subMachineInstance = new StateMachineInstance ();
		stateSubContext.subMachineInstance.stateMachine = this.subMachine;
		return stateSubContext;
	}

	public virtual bool IsRunning(StateContext stateContext)
	{
		return Context<StateSubMachineContext> (stateContext).subMachineInstance.IsRunning;
	}
}
