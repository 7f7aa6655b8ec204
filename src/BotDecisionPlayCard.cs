using UnityEngine;
using BTAI;

public class BotDecisionPlayCard : BotDecision
{
    public BotAttackPlan Select()
    {
        // Clears any earlier plan, so a failed run returns null.
        Reset();
        if (OnUpdateBehaviour() == BehaviourNode.Status.SUCCESS)
        {
            return this.attackPlan;
        }
        return null;
    }
}
