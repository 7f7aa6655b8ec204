/// <summary>
/// Static helpers for the bot. They find and recognise mana bonus cards, and check that a chosen
/// attack plan can still be carried out in the live game. A card counts as a mana bonus when its
/// face resource path ends with a fixed suffix, so renaming that resource changes the result.
/// IsValid accepts CARD_PLAY with a source still in the bot's hand and no target, and HERO_ABILITY
/// with neither source nor target while the first character's stun counter is not positive. It also
/// accepts ALLY_ATTACK while the source can still attack and the target is still in the player's
/// play area, and DO_NOTHING always. Null and unknown types fail.
/// </summary>
public class BotUtils
{
    // Returns hand mana card.
    public static CardInstance GetHandManaCard(BotVSBLogic botLogic)
    {
        foreach (CardInstance cardInst in botLogic.hand.ValidItems)
        {
            if (IsManaBonusCard(cardInst))
            {
                return cardInst;
            }
        }
        return null;
    }

    public static bool IsManaBonusCard(CardInstance cardInst)
    {
        return IsManaBonusCard(cardInst.asset);
    }

    public static bool IsManaBonusCard(CardAsset cardAsset)
    {
        // Stupid way of speeding things up, but at least if the path is hardcoded everywhere, it doesn't really matter. We have to do faster lookups now.
        return cardAsset.faceResource.path.EndsWith("/card_aux_mana_bonus");
    }

    // Return false if invalid.
    public static bool IsValid(BotAttackPlan attackPlan, BotVSBLogic botLogic, PlayerLogic playerLogic)
    {
        if (attackPlan == null)
        {
            return false;
        }
        if (attackPlan.Attack == BotAttackPlan.AttackType.CARD_PLAY)
        {
            return attackPlan.source != null &&
                attackPlan.target == null &&
                botLogic.hand.ValidItems.Contains(attackPlan.source);
        }
        else if (attackPlan.Attack == BotAttackPlan.AttackType.HERO_ABILITY)
        {
            return attackPlan.source == null && attackPlan.target == null &&
                !(botLogic.characters[0].FindAttribute(AttType.STUN_TTL).Value > 0);
        }
        else if (attackPlan.Attack == BotAttackPlan.AttackType.ALLY_ATTACK)
        {
            return attackPlan.source != null && attackPlan.target != null &&
                botLogic.ingame.ValidAttackItems.Contains(attackPlan.source) && playerLogic.ingame.Items.Contains(attackPlan.target);
        }
        else if (attackPlan.Attack == BotAttackPlan.AttackType.DO_NOTHING)
        {
            return true;
        }

        return false;
    }
}
