using UnityEngine;
using BTAI;

public class BotDecisionPlayCard : BotDecision
{
    public BotAttackPlan Select()
    {
        // Clears any earlier plan, so a failed run returns null.
        Reset();
        // A plan queued from outside (a tutorial's enemy stage) is taken before the tree runs.
        if (forcedAttackPlans.Count > 0)
        {
            BotAttackPlan forced = forcedAttackPlans[0];
            forcedAttackPlans.RemoveAt(0);
            return forced;
        }
        if (OnUpdateBehaviour() == BehaviourNode.Status.SUCCESS)
        {
            return this.attackPlan;
        }
        return null;
    }
}
