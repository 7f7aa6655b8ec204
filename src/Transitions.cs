/*
 * Transition conditions that StateMachineInstance tests against the current state's context; the
 * base class and TransitionNever never pass.
 */
using UnityEngine;

public class TransitionBase
{
	public virtual  bool OnConditionCheck(StateContext stateContext)
	{
		return false;
	}
}

// will produce a loop!!
public class TransitionAlways : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return true;
	}
}

public class TransitionNever : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		return false;
	}
}

public class TransitionSubMachineDone : TransitionBase
{
	public override bool OnConditionCheck(StateContext stateContext)
	{
		Util.Assert (stateContext.originState != null);
		// Only valid on transitions leaving a StateSubStateMachine, since originState is the state
		// that owns the checked context.
		Util.Assert (Util.IsSubClass (typeof(StateSubStateMachine), stateContext.originState.GetType ()));
		// Passes once the child machine has stopped, for example after it enters a yield state.
		return !(stateContext.originState as StateSubStateMachine).IsRunning(stateContext);
	}
}
