/*
 * Builds every candidate move the bot could make in the current simulated state. Each candidate
 * gets its own clone of the reference context, so simulating one plan never touches another or the
 * reference. The candidates are doing nothing, the hero ability if it can be played, each playable
 * hand card except mana bonus cards, and each attack-ready ally against every enemy ally and the
 * enemy character. Utilities start at zero and are filled in by other code. SortByUtility then
 * orders the entries highest first, and PrintPlanUtility logs the table.
 */
using System.Collections.Generic;

public class BotPlanTable
{
    public class Entry
    {
        public BotAttackPlan plan;
        public float utility;

        /// <summary>
        /// Private copy of the context for this plan only, with source and target remapped into it.
        /// </summary>
        public BotSimContext cleanContext;
        public CardInstance cleanSource;
        public CardInstance cleanTarget;

        public Entry(BotAttackPlan plan_, BotSimContext refContext)
        {
            this.plan = plan_;
            this.utility = 0;

            this.cleanContext = refContext.Clone();
            // Finds the clone's copies by Identity. The flag picks the side: true looks on the bot
            // side for the source, false on the player side for the target.
            this.cleanSource = this.plan.source != null ? this.cleanContext.FindEntity(this.plan.source.Identity, true) : null;
            this.cleanTarget = this.plan.target != null ? this.cleanContext.FindEntity(this.plan.target.Identity, false) : null;

            // A plan with a source or target must find a matching copy in the clone, and a plan
            // without one must get null.
            Util.Assert((plan_.source == null) == (this.cleanSource == null));
            Util.Assert((plan_.target == null) == (this.cleanTarget == null));
        }
    }

    public List<Entry> plans = new List<Entry>();
    /// <summary>
    /// Also stored first in plans, so a table always has at least this entry.
    /// </summary>
    public Entry doNothingEntry = null;

    public static BotPlanTable Create(BotSimContext refContext, BotVSBLogic botLogic)
    {
        BotPlanTable result = new BotPlanTable();

        // Create do nothing plan
        result.doNothingEntry = new Entry(new BotAttackPlan(BotAttackPlan.AttackType.DO_NOTHING, null, null), refContext);
        result.plans.Add(result.doNothingEntry);

        // Create Bot abilities and hand card plays.
        if (botLogic.CanPlayCard(refContext.bot.character, SideLogic.PlayCardPurpose.GENERIC) == SideLogic.PlayCardStatus.OK)
        {
            // The hero ability plan uses the bot's character as its source.
            result.plans.Add(new Entry(new BotAttackPlan(BotAttackPlan.AttackType.HERO_ABILITY, refContext.bot.character, null), refContext));
        }

        foreach (CardInstance cardInst in refContext.bot.hand)
        {
            if (botLogic.CanPlayCard(cardInst, SideLogic.PlayCardPurpose.GENERIC) == SideLogic.PlayCardStatus.OK)
            {
                // Mana bonus cards are left out even when they can be played.
                if (BotUtils.IsManaBonusCard(cardInst))
                {
                    continue;
                }
                result.plans.Add(new Entry(new BotAttackPlan(BotAttackPlan.AttackType.CARD_PLAY, cardInst, null), refContext));
            }
        }

        // Create Bot card attacks
        foreach (CardInstance botCardInst in refContext.bot.ingame)
        {
            if (botCardInst.CanAttack(false, false))
            {
                foreach (CardInstance playerCardInst in refContext.player.ingame)
                {
                    // Example: 2 attack-ready allies against 3 enemy allies give 2 × (3 + 1) = 8
                    // attack plans, each ally also attacking the character on the next line.
                    result.plans.Add(new Entry(new BotAttackPlan(BotAttackPlan.AttackType.ALLY_ATTACK, botCardInst, playerCardInst), refContext));
                }
                result.plans.Add(new Entry(new BotAttackPlan(BotAttackPlan.AttackType.ALLY_ATTACK, botCardInst, refContext.player.character), refContext));
            }
        }

        return result;
    }

    public void SortByUtility()
    {
        this.plans.Sort((Entry e1, Entry e2) =>
        {
            // Sorts in descending order. The difference is scaled by 1000 and truncated to int, so
            // utilities less than 0.001 apart compare as equal, and a gap of 0.0015 counts as 1.
            return (int)(1000 * (e2.utility - e1.utility));
        });
    }

    private string GetCardDetails(CardInstance cardInst)
    {
        return cardInst == null ? "(null)" : "("+cardInst.asset.displayName+"/"+cardInst.asset.GetDescription(cardInst)+")";
    }
    /// <summary>
    /// referenceUtility is only printed for comparison with each entry's utility.
    /// </summary>
    public void PrintPlanUtility(float referenceUtility)
    {
        Util.Log("=======================================Start.Bot.Utility.Results=======================================", false);
        Util.Log("---->Reference.Utility=" + referenceUtility + " plans=" + plans.Count, false);
        for (int i = 0; i < this.plans.Count; i++)
        {
            Entry entry = this.plans[i];
            Util.Log("["+i+"]= Plan " + entry.plan.Attack + "[utility="
                + entry.utility + "] from " + GetCardDetails(entry.plan.source) + " to " + GetCardDetails(entry.plan.target), false);
        }
        Util.Log("=======================================End.Bot.Utility.Results========================================", false);
    }
}
