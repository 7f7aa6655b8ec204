/*
 * Scene-wide singleton that answers card and character lookups for the game. Catalogue lookups
 * search the runtime lists of its CardManagerAsset, which LoadCardsAndCharacters syncs from the
 * static data tables. Inventory lookups go through the current user's card and ability inventories
 * instead. Each find returns the first match or null.
 */
using MelmeVio.Data;
using MelmeVio.User;
using System.Collections.Generic;
using UnityEngine;

public class CardManager : GenericComponent, IManager
{
    public CardManagerAsset cardManagerAsset;

    //***********************************
    // VARIABLES
    //***********************************
    static CardManager ms_instance = null;


    //*****************************
    // PROPERTIES
    //*****************************
    public static CardManager Instance
    {
        get { return ms_instance; }
    }


    //*****************************
    // MONO BEHAVIOR
    //*****************************
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            // Removes only this component, so the first instance stays as Instance.
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        // Stops a duplicate destroyed in Awake from clearing the live instance.
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    //*****************************
    // IManager IMPLEMENTATION
    //*****************************

    #region IManager implementation
    public void OnInit()
    {
        //Empty
    }


    public System.Collections.IEnumerator CoPostInit()
    {
        yield return null;
    }


    public void OnPostInit()
    {
        StartCoroutine(CoPostInit());
    }
    #endregion

    //*****************************
    // PUBLIC METHODS
    //*****************************
    public CharacterAsset GetDefaultCharacter()
    {
        // DefaultCharacter is the first runtime character, so this throws
        // ArgumentOutOfRangeException while that list is empty, which it is on each load until it
        // is filled.
        return cardManagerAsset.DefaultCharacter;
    }

    public CharacterAsset FindAvailableCharacter(int characterId)
    {
        return cardManagerAsset.AvailableCharacters.Find((CharacterAsset ca) =>
                                                         {
                                                             return ca.id == characterId;
                                                         });
    }

    public CardAsset FindAvailableCard(int cardId)
    {
        return cardManagerAsset.AvailableCards.Find((CardAsset ca) =>
                                                    {
                                                        return ca.id == cardId;
                                                    });
    }

    public CardAsset FindAvailableCardByName(string cardName)
    {
        return cardManagerAsset.AvailableCards.Find((CardAsset ca) =>
                                                    {
                                                        // Matches displayName exactly and case-sensitively,
                                                        // not the asset's name or id.
                                                        return ca.displayName == cardName;
                                                    });
    }

    public CardAsset FindAvailableCardInInventory(int cardId)
    {
        List<InventoryCard> list;
        // Searches the user's owned cards, not the catalogue, so a card that exists but isn't
        // owned gives null.
        MelmeVio.User.User.Instance.GetInventory.card_inventory.GetCardsInventoryList(out list);

        InventoryCard found = list.Find((InventoryCard ca) =>
                                        {
                                            return ca.card.id == cardId;
                                        });

        return (found != null ? found.card : null);
    }

    public CharacterAsset FindAvailableCharacter(CardClass _class)
    {
        List<InventoryCard> dinair;
        MelmeVio.User.User.Instance.GetInventory.ability_inventory.GetAbilitiesAssetList(out dinair);

        // The first ability whose class matches ends the search; if that card isn't a
        // CharacterAsset, the result is null.
        foreach (InventoryCard ddd in dinair)
        {
            if (ddd.card.cardClass == _class)
            {
                return (ddd.card as CharacterAsset);
            }
        }

        return null;
    }

    public bool ExistsCharacter(CharacterAsset charAsset)
    {
        // A null argument fails the assertion, and the answer covers only the runtime list.
        Util.Assert(charAsset != null);
        return (cardManagerAsset.AvailableCharacters.Contains(charAsset));
    }

    public bool ExistsCard(CardAsset cardAsset)
    {
        Util.Assert(cardAsset != null);
        return (cardManagerAsset.AvailableCards.Contains(cardAsset));
    }

    public void LoadCardsAndCharacters()
    {
        // Cards are synced before abilities, into the same asset.
        StaticDataManager.Instance.GetCardsTableData.SyncClientAsset(cardManagerAsset);
        StaticDataManager.Instance.GetAbilityTableData.SyncClientAsset(cardManagerAsset);

        // Filling the inventory runs after both syncs, so it works from the loaded catalogue.
        if (SystemSettings.Instance.forceAllCardsInCollection)
        {
            MelmeVio.User.User.Instance.GetInventory.FakeAddAllCardsInInventory(cardManagerAsset);
        }
    }
}
