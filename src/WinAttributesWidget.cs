/*
 * Shows a player character's four attributes on the win screen. Each value is the character
 * asset's maximum plus the upgrade bonus the inventory reports for that character. On a level-up
 * the value shows the previous level's bonus, with a separate "+N NAME" label for the gain, and
 * those rows are flagged so that PlayAttributeLevelUpAnimation can later spawn an effect on them.
 * Rows for attributes the character doesn't set up are hidden. SetupWithCharacter has to run
 * before the animation call, since it sets the flags.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;
using MelmeVio.User;

public class WinAttributesWidget : MonoBehaviour
{
    /// <summary>
    /// Inspector-configured row for one attribute type; attWidgets should hold one entry for each
    /// type passed to SetupAttWidget.
    /// </summary>
    [System.Serializable]
    public class WindAttribute
    {
        public AttType              attType;
        public Gfx2DRect            attSupport;
        public Gfx2DMesh_Text       attValue;
        public Gfx2DMesh_Text       attLevelUpDelta;
        public GameObject           attUpgradeFXPrefab;

        [HideInInspector]
        public bool hasLevelUpAttribute;
    }

    public List<WindAttribute> attWidgets;

    /// <summary>
    /// Maps an attribute type to its upgrade field (HEALTH reads morale, DEXTERITY reads agility).
    /// A null upgrade or an unmapped type gives 0.
    /// </summary>
    private int GetValueForAbilityUpgrade(AbilityUpgrade abilityUpgrade, AttType attType)
    {
        if (abilityUpgrade == null)
        {
            return 0;
        }

        switch (attType)
        {
            case AttType.HEALTH:
                return abilityUpgrade.morale;

            case AttType.STRENGTH:
                return abilityUpgrade.strength;

            case AttType.DEXTERITY:
                return abilityUpgrade.agility;

            case AttType.WISDOM:
                return abilityUpgrade.wisdom;
        }

        return 0;
    }

    /// <summary>
    /// The same mapping against the asset's maximum values; a missing asset, including a failed
    /// cast, gives 0.
    /// </summary>
    private int GetValueForCharacterAsset(CharacterAsset charAsset, AttType attType)
    {
        if (charAsset == null)
        {
            return 0;
        }

        switch (attType)
        {
            case AttType.HEALTH:
                return charAsset.moralMax;

            case AttType.STRENGTH:
                return charAsset.brawnMax;

            case AttType.DEXTERITY:
                return charAsset.agilityMax;

            case AttType.WISDOM:
                return charAsset.wisdomMax;
        }

        return 0;
    }

    private void SetupAttWidget(CharacterInstance charInst, AttType attType, bool bWasLevelUp)
    {
        // Only the first row with a matching type is used.
        WindAttribute winAttWidget = attWidgets.Find(wat => wat.attType == attType);

        Util.Assert(winAttWidget != null, "WinAttributesWidget: cannot present AttType." + attType);

        if (winAttWidget == null)
        {
            return;
        }

        CharacterAsset charAsset = charInst.asset as CharacterAsset;
        AbilityUpgrade abilityUpgrade = User.Instance.GetInventory.GetAbilityUpgrade(charInst.asset.id);
		AbilityUpgrade prevAbilityUpgrade = User.Instance.GetInventory.GetAbilityUpgradePreviousLevel(charInst.asset.id);
		int currLevel = User.Instance.GetInventory.CurrentLevel;
        if (charInst.HasCharacterSetupAttribute(attType))
        {
            int totalValueForAttType = GetValueForAbilityUpgrade(abilityUpgrade, attType);
            int totalValueInPreviousLevel = GetValueForAbilityUpgrade(prevAbilityUpgrade, attType);

            int assetValueForAttType = GetValueForCharacterAsset(charAsset, attType);

            winAttWidget.attSupport.gameObject.SetActive(true);

            // Example: asset maximum 10, previous bonus 2, current bonus 5. With a level-up the
            // value reads 12 and the delta label reads "+3 STRENGTH"; without one the value reads
            // 15.
            winAttWidget.attValue.SetText((assetValueForAttType + (bWasLevelUp ? totalValueInPreviousLevel : totalValueForAttType)).ToString());

            winAttWidget.attLevelUpDelta.gameObject.SetActive(bWasLevelUp);
            if (bWasLevelUp)
            {
                // The flag is set for every shown attribute on a level-up, even one whose gain is
                // zero, so each of them gets the effect.
                winAttWidget.hasLevelUpAttribute = bWasLevelUp;
                int upgradedValue = totalValueForAttType - totalValueInPreviousLevel;
                winAttWidget.attLevelUpDelta.gameObject.SetActive(bWasLevelUp && upgradedValue > 0);

                // activeInHierarchy also needs the row's parents to be active, so the text is only
                // written when it will be seen.
                if (winAttWidget.attLevelUpDelta.gameObject.activeInHierarchy)
                {
                    winAttWidget.attLevelUpDelta.SetText("+" + upgradedValue + " " + attType.ToString().ToUpper());
                }
            }
        }
        else
        {
            winAttWidget.attSupport.gameObject.SetActive(false);
        }
    }

    public void SetupWithCharacter(CharacterInstance charInst, bool bWasLevelUp)
    {
        // Bot-controlled characters are rejected by the assertion.
        Util.Assert(!charInst.sideLogic.IsBot());

        CharacterAsset charAsset = charInst.asset as CharacterAsset;
        AbilityUpgrade abilityUpgrade = User.Instance.GetInventory.GetAbilityUpgrade(charInst.asset.id);
		AbilityUpgrade prevAbilityUpgrade = User.Instance.GetInventory.GetAbilityUpgradePreviousLevel(charInst.asset.id);
		int currLevel = User.Instance.GetInventory.CurrentLevel;
		SetupAttWidget(charInst, AttType.HEALTH, bWasLevelUp);
		SetupAttWidget(charInst, AttType.STRENGTH, bWasLevelUp);
		SetupAttWidget(charInst, AttType.DEXTERITY, bWasLevelUp);
		SetupAttWidget(charInst, AttType.WISDOM, bWasLevelUp);
    }

    public void PlayAttributeLevelUpAnimation()
    {
        foreach (var attWidget in attWidgets)
        {
            if (attWidget.hasLevelUpAttribute)
            {
                // The effect is parented to the row's support rect and moved to its world
                // position.
                GameObject attUpgradeFX = Util.Instantiate(attWidget.attUpgradeFXPrefab);
                attUpgradeFX.transform.SetParent(attWidget.attSupport.transform);
                attUpgradeFX.transform.position = attWidget.attSupport.transform.position;
                attUpgradeFX.SetActive(true);
            }
        }
    }
}
