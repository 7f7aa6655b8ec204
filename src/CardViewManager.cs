/*
 * Chooses which prefab pair draws a card from where it appears, what kind of card it is and its
 * turned, down and special flags. GetCardViewConfig checks the turned flag first, then groups
 * owner types into in-game, detail and character views, and within each group picks by card type
 * or by the flags. Each CardViewConfig holds a card view prefab and a selection prefab that are
 * set in the inspector. The manager registers a single static instance the same way as the other
 * managers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MelmeVio.Data;

/// <summary>
/// Serializable so that each config can be set in the inspector.
/// </summary>
[Serializable]
public class CardViewConfig
{
    public GameObject cardViewPrefab = null;
    public GameObject cardSelectionPrefab = null;
}

public class CardViewManager : GenericComponent, IManager
{
    private static CardViewManager ms_instance;
    public CardInfoAsset cardInfoAsset;
    public CardActionsDescriptionAssets cardActionsDescription;

    public CardViewConfig cardViewConfigIngameAlly;
    public CardViewConfig cardViewConfigIngameEncounter;
    public CardViewConfig cardViewConfigIngameLocation;

    public CardViewConfig cardViewConfigDetailAlly;
    public CardViewConfig cardViewConfigDetailEncounter;
    public CardViewConfig cardViewConfigDetailLocation;
    public CardViewConfig cardViewConfigDetailAction;
    public CardViewConfig cardViewConfigDetailCharacter;
    public CardViewConfig cardViewConfigCharacterDown;
    public CardViewConfig cardViewConfigCharacterUp;

    public CardViewConfig cardViewConfigTurned;

    public CardViewConfig cardViewConfigAbilityDown;
    public CardViewConfig cardViewConfigAbilityUp;

    public static CardViewManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            // A duplicate removes only this component; the first instance stays registered.
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
    }

    public IEnumerator CoPostInit()
    {
        yield return null;
    }

    public void OnPostInit()
    {
        StartCoroutine(CoPostInit());
    }

    /// <summary>
    /// A turned card gets cardViewConfigTurned whatever its owner or type. bDown and bSpecial are
    /// read only for CHARACTER, where bSpecial selects the ability configs and bDown picks down or
    /// up. Any owner type not listed returns null.
    /// </summary>
    public CardViewConfig GetCardViewConfig(CardType cardType, EntityListItemData.OwnerType ownerType, bool bTurned, bool bDown, bool bSpecial)
    {
        if (bTurned)
            return cardViewConfigTurned;

        switch (ownerType)
        {
            case EntityListItemData.OwnerType.INGAME:
            case EntityListItemData.OwnerType.TRANSFER_TO_DISCARD:
            case EntityListItemData.OwnerType.TRANSFER_TO_DECK:
            case EntityListItemData.OwnerType.LOCATION:
            case EntityListItemData.OwnerType.INGAME_ENC:
            case EntityListItemData.OwnerType.TRANSFER_TO_INGAME_ENC:
                {
                    // In-game views have no ACTION or ABILITY config, so those types and any other
                    // type fall back to the ally config.
                    switch (cardType)
                    {
                        case CardType.ALLY:
                            return cardViewConfigIngameAlly;
                        case CardType.ENCOUNTER:
                            return cardViewConfigIngameEncounter;
                        case CardType.LOCATION:
                            return cardViewConfigIngameLocation;
                        default:
                            return cardViewConfigIngameAlly;
                    }
                }
            case EntityListItemData.OwnerType.HAND:
            case EntityListItemData.OwnerType.MULLIGAN:
            case EntityListItemData.OwnerType.TRANSFER_TO_HAND:
            case EntityListItemData.OwnerType.TRANSFER_TO_INGAME:
            case EntityListItemData.OwnerType.HISTORY:
            case EntityListItemData.OwnerType.DETAILS:
            case EntityListItemData.OwnerType.REWARDS_TUTORIAL:
            case EntityListItemData.OwnerType.MAIN_COLLECTION:
            case EntityListItemData.OwnerType.EDIT_DECK:
            case EntityListItemData.OwnerType.DETAILS_WITH_INFO:
            case EntityListItemData.OwnerType.REWARDS_SCREEN:
            case EntityListItemData.OwnerType.DETAILS_WITH_INFO_WITH_ANIM:
            case EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK:
            case EntityListItemData.OwnerType.COLLECTION_CARD_UNLOCK:
            case EntityListItemData.OwnerType.UPGRADE_NO_COPIES:
            case EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY:
                {
                    // Types not listed fall back to the ally detail config; ABILITY uses the
                    // character detail config.
                    switch (cardType)
                    {
                        case CardType.ALLY:
                            return cardViewConfigDetailAlly;
                        case CardType.ENCOUNTER:
                            return cardViewConfigDetailEncounter;
                        case CardType.ACTION:
                            return cardViewConfigDetailAction;
                        case CardType.ABILITY:
                            return cardViewConfigDetailCharacter;
                        case CardType.LOCATION:
                            return cardViewConfigDetailLocation;
                        default:
                            return cardViewConfigDetailAlly;
                    }
                }
            case EntityListItemData.OwnerType.CHARACTER:
                {
                    if (bSpecial)
                        return bDown ? cardViewConfigAbilityDown : cardViewConfigAbilityUp;
                    else
                        return bDown ? cardViewConfigCharacterDown : cardViewConfigCharacterUp;
                }
        }
        return null;
    }


}
