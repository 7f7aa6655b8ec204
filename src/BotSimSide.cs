/*
 * One side's state during bot simulation. It holds lists of hand, allied and encounter cards, the
 * side's character and SideInstance, and SimStats that simulated actions add to. Create fills it
 * from a live PlayerLogic; its lists are new but share card references with the game. Clone makes
 * CloneSim copies of each card, so a branch can change them without touching the source.
 * ComputeUtility turns the state into a score using BotSimulation.Weights, while Add, Remove,
 * CollectBotSideTargets and FindCard serve BotSimContext and the action simulators.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotSimSide
{
    /// <summary>
    /// Counters filled in by simulated actions and read only by ComputeUtility. They are a struct,
    /// so Clone copies them by value and a branch's stats stay separate.
    /// </summary>
    public struct SimStats
    {
        public int drawnCards;
        public float bonusMaxMana;
        public float overhealCharacter;
        public float overSummonPenalty;

        public void Reset()
        {
            this.drawnCards = 0;
            this.bonusMaxMana = 0f;
            this.overhealCharacter = 0f;
            this.overSummonPenalty = 0f;
        }
    }

    public PlayerLogic sideLogic;

    public List<CardInstance> hand;

    public List<CardInstance> ingame;

    public List<CardInstance> ingameEnc;

    public CharacterInstance character;

    public SideInstance side;

    public BotSimSide.SimStats simStats;

    /// <summary>
    /// In ComputeUtility, the bot's stunned allies still count their attack while the player's do
    /// not.
    /// </summary>
    bool isBot;

    public static BotSimSide Create(PlayerLogic logic, bool isBot_)
    {
        BotSimSide botSimSide = new BotSimSide();
        botSimSide.sideLogic = logic;
        botSimSide.side = logic.m_SideInst;
        botSimSide.isBot = isBot_;
        botSimSide.hand = new List<CardInstance>();
        if (isBot_)
        {
            // Only the bot side copies its hand (ValidItems); the player side starts with an empty
            // hand.
            botSimSide.hand.AddRange(logic.hand.ValidItems.ConvertAll<CardInstance>((CardInstance c) => c));
        }
        botSimSide.ingame = new List<CardInstance>();
        botSimSide.ingame.AddRange(logic.ingame.Items.ConvertAll<CardInstance>((CardInstance c) => c));
        botSimSide.ingameEnc = new List<CardInstance>();
        botSimSide.ingameEnc.AddRange(logic.ingameEnc.Items.ConvertAll<CardInstance>((CardInstance c) => c));
        // Only the first character is modelled.
        botSimSide.character = logic.characters[0];
        botSimSide.simStats = default(BotSimSide.SimStats);
        botSimSide.simStats.Reset();
        return botSimSide;
    }

    /// <summary>
    /// Returns the geometric sum 1 + a + ... + a^(n-1) = (a^n - 1)/(a - 1), with n capped at nCap
    /// and 0 for n &lt;= 0. With a = 0.9 and n = 2 this gives 1.9, so each extra point is worth
    /// less. a must differ from 1, or the division gives NaN.
    /// </summary>
    static float UtilityExp(int n, double a, int nCap)
    {
        if (n <= 0)
        {
            return 0f;
        }
        if (n > nCap)
        {
            n = nCap;
        }
        double result = 1.0;
        while (n > 0)
        {
            n--;
            result *= a;
        }
        result = (result - 1.0) / (a - 1.0);
        return (float)result;
    }

    /// <summary>
    /// Scales health onto 0..MaxValue with diminishing returns. Max 10 with a = 0.9 and health 5
    /// gives 4.0951 / 6.5132 ≈ 0.63, worth about 6.3, so lost health hurts more as it drops.
    /// </summary>
    float UtilityCharacterHealth(float a, float deltaHealth)
    {
        Util.Assert(a > 0.5f && a < 1f);
        AttributeInstance attributeInstance = this.character.FindAttribute(AttType.HEALTH);
        int maxHealth = attributeInstance.MaxValue;
        // The delta is truncated and health is capped at max. Health at or below 0 scores 0
        // through UtilityExp.
        int health = Mathf.Min(attributeInstance.Value + (int)deltaHealth, maxHealth);
        float ratio = BotSimSide.UtilityExp(health, (double)a, 1000) / BotSimSide.UtilityExp(maxHealth, (double)a, 1000);
        return ratio * attributeInstance.MaxValue;
    }

    public float ComputeUtility()
    {
        float utility = 0f;
        // A dead character costs twice ignoreCutoff, and any over-summon or overheal costs
        // ignoreCutoff each, on top of their scaled terms below.
        if (this.character.FindAttribute(AttType.HEALTH).Value <= 0)
        {
            utility += -2f * BotSimulation.Weights.ignoreCutoff;
        }
        if (this.simStats.overSummonPenalty > 0f)
        {
            utility += -BotSimulation.Weights.ignoreCutoff;
        }
        if (this.simStats.overhealCharacter > 0f)
        {
            utility += -BotSimulation.Weights.ignoreCutoff;
        }
        // Overheal is scored as lost health: an overheal of 1 lowers the effective health by 1.
        utility += this.UtilityCharacterHealth(BotSimulation.Weights.charHealthExp, -this.simStats.overhealCharacter) * BotSimulation.Weights.charHealthFactor;
        utility += ((this.character.brawn == null) ? 0f : (this.character.brawn.Value * BotSimulation.Weights.charAttr));
        utility += ((this.character.agility == null) ? 0f : (this.character.agility.Value * BotSimulation.Weights.charAttr));
        utility += ((this.character.wisdom == null) ? 0f : (this.character.wisdom.Value * BotSimulation.Weights.charAttr));
        this.ingame.ForEach(delegate (CardInstance ic)
        {
            // On the player side, an ally with a positive STUN_TTL does not count its attack. Add
            // gives allies without quickness +1 STUN_TTL, so those allies are excluded here.
            if (this.isBot || ic.FindAttribute(AttType.STUN_TTL).Value <= 0)
            {
                utility += BotSimSide.UtilityExp(ic.FindAttribute(AttType.ATTACK).Value, BotSimulation.Weights.allyAttackExp, 20) * BotSimulation.Weights.allyAttack;
                if (ic.HasDrain())
                {
                    float a = BotSimulation.Weights.charHealthExp;
                    // A drain ally also earns the health value of healing its character by its
                    // attack, measured from current health.
                    utility += (this.UtilityCharacterHealth(a, ic.FindAttribute(AttType.ATTACK).Value) - this.UtilityCharacterHealth(a, 0f)) * BotSimulation.Weights.charHealthFactor;
                }
            }
            utility += ic.FindAttribute(AttType.HEALTH).Value * BotSimulation.Weights.allyHealth;
            utility += ic.FindAttribute(AttType.ARMOR).Value * BotSimulation.Weights.allyArmor;
            utility += ic.FindAttribute(AttType.LETHAL).Value * BotSimulation.Weights.allyLethal;
        });
        // Drawn cards are worth less as the hand fills: 3 of 10 cards gives a factor of 0.7, and a
        // full or overfull hand gives 0.
        utility += this.simStats.drawnCards * BotSimulation.Weights.statDrawCards * Mathf.Clamp(1f - this.hand.Count / (float)CardGameLogic.Instance.CardGameAsset.playerMaxInHandCards, 0f, 1f);
        utility += this.simStats.bonusMaxMana * BotSimulation.Weights.statBonusMaxMana;
        // The over-summon penalty is also subtracted in proportion to its size, beyond the flat
        // cutoff above.
        return utility - this.simStats.overSummonPenalty * BotSimulation.Weights.overSummonPenaltyFactor;
    }

    /// <summary>
    /// sideLogic stays shared; the SideInstance, every card and the character are copied with
    /// CloneSim.
    /// </summary>
    public BotSimSide Clone()
    {
        BotSimSide botSimSide = new BotSimSide();
        botSimSide.sideLogic = this.sideLogic;
        botSimSide.isBot = this.isBot;
        botSimSide.side = (this.side.CloneSim() as SideInstance);
        botSimSide.hand = new List<CardInstance>(this.hand.Count);
        botSimSide.hand.AddRange(this.hand.ConvertAll<CardInstance>((CardInstance c) => c.CloneSim() as CardInstance));
        botSimSide.ingame = new List<CardInstance>();
        botSimSide.ingame.AddRange(this.ingame.ConvertAll<CardInstance>((CardInstance c) => c.CloneSim() as CardInstance));
        botSimSide.ingameEnc = new List<CardInstance>(this.ingameEnc.Count);
        botSimSide.ingameEnc.AddRange(this.ingameEnc.ConvertAll<CardInstance>((CardInstance c) => c.CloneSim() as CardInstance));
        botSimSide.character = (this.character.CloneSim() as CharacterInstance);
        botSimSide.simStats = this.simStats;
        return botSimSide;
    }

    /// <summary>
    /// INGAME sends allies to ingame and encounters to ingameEnc. INGAME_ACTIVE expects an ally and
    /// INGAME_PASSIVE an encounter; any other target or type only hits the final assert.
    /// </summary>
    public void Add(CardInstance cardInst, CardTarget cardTarget)
    {
        Util.Assert(cardInst != null);
        Util.Assert(cardTarget == CardTarget.INGAME || cardTarget == CardTarget.INGAME_ACTIVE || cardTarget == CardTarget.INGAME_PASSIVE || cardTarget == CardTarget.HAND);
        if (cardTarget == CardTarget.HAND)
        {
            Util.Assert(!this.hand.Contains(cardInst));
            this.hand.Add(cardInst);
        }
        else if (cardTarget == CardTarget.INGAME_ACTIVE || cardTarget == CardTarget.INGAME && cardInst.asset.cardType == CardType.ALLY)
        {
            Util.Assert(cardInst.asset.cardType == CardType.ALLY);
            Util.Assert(!this.ingame.Contains(cardInst));
            this.ingame.Add(cardInst);
            CardAllyAsset cardAllyAsset = cardInst.asset as CardAllyAsset;
            // Allies without quickness get one point of STUN_TTL, which ComputeUtility reads on
            // the player side.
            if (!cardAllyAsset.hasQuickness)
            {
                AttributeInstance attributeInstance = cardInst.FindAttribute(AttType.STUN_TTL);
                attributeInstance.AddAttrModfication(null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, 1f);
            }
        }
        else if (cardTarget == CardTarget.INGAME_PASSIVE || cardTarget == CardTarget.INGAME && cardInst.asset.cardType == CardType.ENCOUNTER)
        {
            Util.Assert(cardInst.asset.cardType == CardType.ENCOUNTER);
            Util.Assert(!this.ingameEnc.Contains(cardInst));
            this.ingameEnc.Add(cardInst);
        }
        else
        {
            Util.Assert(false);
        }
    }

    /// <summary>
    /// Removes the card from whichever list holds it; a card in none of them is a no-op.
    /// </summary>
    public void Remove(CardInstance cardInst)
    {
        this.hand.Remove(cardInst);
        this.ingame.Remove(cardInst);
        this.ingameEnc.Remove(cardInst);
    }

    /// <summary>
    /// Appends to the selection. Board and character targets take only living entities, while hand
    /// targets skip the alive check. INGAME and INGAME_ACTIVE both read the ally list.
    /// </summary>
    public void CollectBotSideTargets(BotSimContext botSimContext, CardActionSelection selection, CardTarget targetType, CardSubType targetSubType)
    {
        if (targetType == CardTarget.CHARACTER)
        {
            if (this.character.IsAlive())
            {
                selection.targetCharacters.Add(this.character);
            }
        }
        else if (targetType == CardTarget.INGAME)
        {
            selection.targetCards.AddRange(this.ingame.FindAll((CardInstance c) => c.IsAlive()));
        }
        else if (targetType == CardTarget.INGAME_ACTIVE)
        {
            selection.targetCards.AddRange(this.ingame.FindAll((CardInstance c) => c.IsAlive()));
        }
        else if (targetType == CardTarget.INGAME_PASSIVE)
        {
            selection.targetCards.AddRange(this.ingameEnc.FindAll((CardInstance c) => c.IsAlive()));
        }
        else if (targetType == CardTarget.ALL_ACTIVE)
        {
            selection.targetCards.AddRange(this.ingame.FindAll((CardInstance c) => c.IsAlive()));
            if (this.character.IsAlive())
            {
                selection.targetCharacters.Add(this.character);
            }
        }
        else if (targetType == CardTarget.CURRENT_ENTITY)
        {
            Util.Assert(botSimContext.current.Count > 0);
            selection.AddSelection(botSimContext.current.Peek());
        }
        else if (targetType == CardTarget.HAND)
        {
            selection.AddSelectionRange<CardInstance>(this.hand);
        }
        else if (targetType == CardTarget.HAND_ACTIVE)
        {
            selection.AddSelectionRange<CardInstance>(this.hand.FindAll((CardInstance ci) => ci.asset.cardType == CardType.ALLY));
        }
        else if (targetType == CardTarget.INGAME_HAND_ACTIVE)
        {
            selection.AddSelectionRange<CardInstance>(this.hand.FindAll((CardInstance ci) => ci.asset.cardType == CardType.ALLY));
            selection.AddSelectionRange<CardInstance>(this.ingame.FindAll((CardInstance ci) => ci.asset.cardType == CardType.ALLY));
        }
        else if (targetType == CardTarget.SIDE)
        {
            selection.AddSelection(this.side);
        }
        else
        {
            // Unhandled target types are logged and add nothing.
            Util.Log("BotSimSide.CollectBotSideTargets: ignored targetType=" + targetType, false);
        }
        // The subtype filter runs over the whole selection, including entries added by earlier
        // calls, such as the first half of a BOTH lookup.
        if (targetSubType != CardSubType.NONE)
        {
            selection.targetCards.RemoveAll((CardInstance c) => c.asset.cardSubType != targetSubType);
            selection.targetCharacters.RemoveAll((CharacterInstance c) => c.asset.cardSubType != targetSubType);
        }
    }

    /// <summary>
    /// Finds the card on this side that shares the sim card's Identity.
    /// </summary>
    public CardInstance FindOriginalCard(CardInstance cardInstSim)
    {
        Util.Assert(cardInstSim != null && cardInstSim.Identity != -1);
        return this.FindCard(cardInstSim.Identity);
    }

    /// <summary>
    /// Searches the hand, board, encounters and then the character, returning the first match or
    /// null. An Identity of -1 is not allowed.
    /// </summary>
    public CardInstance FindCard(int cardIdentity)
    {
        Util.Assert(cardIdentity != -1);
        CardInstance cardInstance = null;
        if (cardInstance == null)
        {
            cardInstance = this.hand.Find((CardInstance ci) => ci.Identity == cardIdentity);
        }
        if (cardInstance == null)
        {
            cardInstance = this.ingame.Find((CardInstance ci) => ci.Identity == cardIdentity);
        }
        if (cardInstance == null)
        {
            cardInstance = this.ingameEnc.Find((CardInstance ci) => ci.Identity == cardIdentity);
        }
        if (cardInstance == null)
        {
            cardInstance = ((this.character.Identity != cardIdentity) ? null : this.character);
        }
        return cardInstance;
    }
}
