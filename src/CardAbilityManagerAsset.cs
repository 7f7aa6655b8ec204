/*
 * Stores the ability entities and a shared counter, index, that every id and name generator
 * advances by one per call. Lookups search the entities list and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CardAbilityManagerAsset", menuName = "CardGame/Meta/CardAbilityManagerAsset", order = 0)]
public class CardAbilityManagerAsset : MultiAssetRoot
{
    public CardManagerAsset cardManagerAsset;

    [ReadOnly]
    public int index = 0;

    [SerializeField, HideInInspector]
    public List<CardAbilityEntity> entities = new List<CardAbilityEntity>();

    #region API
    public string GenerateIdAndNameForCard(CardAsset card)
    {
        string id = "CA_" + card.name;
        index++;

        return id;
    }

    public string GenerateIdAndNameForAction(CardAction action)
    {
        // Uses index before advancing it: action "Heal" with index 4 gives "Heal4" and leaves
        // index at 5.
        string name =  action.name + index.ToString();
        index++;

        return name;
    }

    public string GenerateIdAndNameForDuplicateCard(string sourceName)
    { 
        index++;       

        bool bUniqueName= false;
        int max_try=0;
        string newCardAbilityName = string.Empty;

        // Tries sourceName_1, _2 and so on until no entity has that cardAbilityName; with "Fire_1"
        // taken, "Fire" gives "Fire_2".
        while (bUniqueName == false)
        {            
            max_try++;
            newCardAbilityName = sourceName+"_"+max_try.ToString();

            //Find Matching Ability
            if (entities.FindIndex(a => a.cardAbilityName == newCardAbilityName) == -1)
            {
                bUniqueName = true;
            }
        }
                
        return newCardAbilityName;
    }

    public string GenerateDefaultIdAndName()
    {
        // Advances before building the id, so from index 0 the first id is "CA_1".
        index++;
        string id = "CA_" + index.ToString();

        return id;
    }

    public int GetIndex()
    {
        return index;
    }

    public void ResetIndex()
    {
        index = 0;
    }

    public CardAbilityEntity GetEntityForClientId(int clientID)
    {
        // Negative ids, such as the -1 not-found value, return null without searching.
        return (clientID >=0 ? entities.Find (a => a.cardAbilityId == clientID) : null);
    }

    public CardAbilityEntity GetEntityForName(string name)
    {
        return (name != null && name.Length>0 ? entities.Find (a => a.cardAbilityName == name) : null);
    }

    public int GetSpellClientIdForName(string name)
    {
        var entity = GetEntityForName(name);
        return (entity == null ? -1 : entity.cardAbilityId);
    }

    public string GetSpellNameForClientID(int clientId)
    {
        CardAbilityEntity entity = GetEntityForClientId(clientId);
        return (entity == null ? "[NONE]" : entity.cardAbilityName);
    }
    #endregion

}
