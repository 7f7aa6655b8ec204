/*
 * Runs as a behaviour-tree action listed under CardGame/UtilityFunction. In bot-versus-player
 * games it asks BotSimulation.BestPlan for the bot's best attack plan and stores the plan on the
 * BotDecision that runs the tree. The nested UtilityWeights holds numbers tuned in the inspector,
 * and they are handed unchanged to the simulation. The node succeeds only when a plan comes back,
 * and BotDecisionPlayCard returns that plan only on success.
 */
using System;
using UnityEngine;

namespace BTAI {
    [Serializable]
    [BTUsableNode("CardGame/UtilityFunction")]
    public class BNActionUtilityFunctionSimChooseBestAction : BehaviourNodeAction
    {
        [Serializable]
        public class UtilityWeights
        {
            // Attributes
            [Header("Attributes Character")]
            [Range(0.5f, 0.99f)]    // pow(2,0 to -6)
            public float charHealthExp = 0.95f;
            public float charHealthFactor = 0.45f;
            public float charAttr = 0.1f;

            [Header("Attributes Ally")]
            [Range(1.01f, 1.5f)]    // pow(2, 0 to 2)
            public float allyAttackExp = 1.1f;

            public float allyAttack = 1.0f;
            public float allyHealth = 0.1f;
            public float allyArmor = 0.2f;
            public float allyLethal = 0.4f;

            // Cutoffs
            [Header("Cutoffs")]
            [Tooltip("Cutoff for when a player remains dead as result of an action")]
            public float ignoreCutoff = 1000;

            // Biases
            [Header("Biases")]
            public float playFromHandBias = 100;

            // Metrics
            [Header("Metrics")]
            public float statDrawCards = 0.5f;
            public float statBonusMaxMana = 1.0f;

            public float overSummonPenaltyFactor = 2.0f;
        }

        /// <summary>
        /// Passed as-is to BestPlan on every update. Editing it in the inspector changes what the
        /// next update scores.
        /// </summary>
        public UtilityWeights utilityWeights;

        protected override BehaviourNode.Status OnUpdateAction(BehaviourComponent context)
        {
            BotDecision bdBestAction = context as BotDecision;

            // Any other game type fails at once, because the code below treats the current side as
            // the bot and the other side as the player.
            if (CardGameLogic.Instance.GameType != CardGameType.VSBOT)
            {
                return BehaviourNode.Status.FAILURE;
            }

            // Both lookups use 'as', so a side of a different logic type arrives at BestPlan as
            // null.
            BotVSBLogic botLogic = CardGameLogic.Instance.GetSideLogic(SideType.CURRENT) as BotVSBLogic;
            PlayerLogic playerLogic = CardGameLogic.Instance.GetSideLogic(SideType.OTHER) as PlayerLogic;

            BotAttackPlan plan = BotSimulation.BestPlan(botLogic, playerLogic, bdBestAction, utilityWeights);
            if (plan != null)
            {
                // Stores the result through the write-only AttackPlan setter.
                // BotDecisionPlayCard.Select returns it once the tree reports success.
                bdBestAction.AttackPlan = plan;
                return BehaviourNode.Status.SUCCESS;
            }

            return BehaviourNode.Status.FAILURE;
        }
    }
}
