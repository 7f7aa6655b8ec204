/*
 * Turns a card asset into the list of keyword descriptions shown for it, drawing on
 * designer-authored entries stored in a ScriptableObject. GetActionsDescriptionList checks the
 * card's flags according to its card type and adds the configured entry for each matching keyword
 * through UpdateCurrentActionsList. The armour value is filled into a copy of that entry's text.
 * The list is returned ordered by priority, or null when it is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CardActionDescription
{
    public enum CardActionType
    {
        /// <summary>
        /// Numbering starts at 1, so an unset serialized field holds 0, which matches no named
        /// type.
        /// </summary>
        LETHAL = 1,
        ARMOUR,
        QUICKNESS,
        CALL_IN,
        RETREAT
    }
    
    public int priority;
    public CardActionType actionDescriptionType;
    public string actionTitle;
    public string actionDescription;
    public bool isDisabled;
}
[CreateAssetMenu(fileName = "CardActionsAssets", menuName = "CardGame/CardActionsAssets", order = 0)]
public class CardActionsDescriptionAssets : ScriptableObject
{
    public List<CardActionDescription> cardActionsDescriptions;

    public List<CardActionDescription> GetActionsDescriptionList(CardAsset _cardAsset)
    {
        // A null asset gives null, as does an asset with no matching keywords, so callers get null
        // rather than an empty list.
        if(_cardAsset == null)
            return null;
        List<CardActionDescription> actionsToDisplay = new List<CardActionDescription>();
        // Ability cards are read as CharacterAsset and ally cards as CardAllyAsset. If the cast
        // fails, only the two action-point keywords below are checked. Quickness is checked for
        // allies only.
        if (_cardAsset.cardType == CardType.ABILITY)
        {
            CharacterAsset _characterAsset = _cardAsset as CharacterAsset;
            if (_characterAsset != null)
            {
                if(_characterAsset.isLethal)
                    UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.LETHAL);
                if (_characterAsset.armorMax > 0)
                {
                    UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.ARMOUR);
                    CardActionDescription actionDescription = actionsToDisplay.Find(x => x.actionDescriptionType == CardActionDescription.CardActionType.ARMOUR);
                    // The entry just added is the shared one from cardActionsDescriptions, so it
                    // is replaced by a copy whose text is formatted with armorMax. For example, a
                    // template holding {0} with armorMax 3 shows 3 in its place, while the asset's
                    // own text stays unchanged.
                    if (actionDescription != null)
                        actionsToDisplay[actionsToDisplay.IndexOf(actionDescription)] = CopyWithDescription(actionDescription, string.Format(actionDescription.actionDescription, _characterAsset.armorMax));
                }
            }
        }   
        else if (_cardAsset.cardType == CardType.ALLY)
        {
            CardAllyAsset _characterAsset = _cardAsset as CardAllyAsset;
            if (_characterAsset != null)
            {
                if(_characterAsset.isLethal)
                    UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.LETHAL);
                if (_characterAsset.armorMax > 0)
                {
                    UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.ARMOUR);
                    CardActionDescription actionDescription = actionsToDisplay.Find(x => x.actionDescriptionType == CardActionDescription.CardActionType.ARMOUR);
                    if (actionDescription != null)
                        actionsToDisplay[actionsToDisplay.IndexOf(actionDescription)] = CopyWithDescription(actionDescription, string.Format(actionDescription.actionDescription, _characterAsset.armorMax));
                }
                if(_characterAsset.hasQuickness)
                    UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.QUICKNESS);
            }
        }
        // These two action-point checks apply to every card type, including types not handled
        // above.
        if(_cardAsset.HasActionPoint(ActionPoint.ENTER_INGAME))
            UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.CALL_IN);
        if(_cardAsset.HasActionPoint(ActionPoint.WHEN_DESTROYED))
            UpdateCurrentActionsList(ref actionsToDisplay, CardActionDescription.CardActionType.RETREAT);
        
        if (actionsToDisplay.Count > 0)
        {
            // OrderBy is stable, so entries with equal priority keep the order in which they were
            // added.
            actionsToDisplay = actionsToDisplay.OrderBy(x => x.priority).ToList();
            return actionsToDisplay;
        }

        return null;
    }

    private CardActionDescription CopyWithDescription(CardActionDescription _source, string _description)
    {
        // A field-by-field copy, so per-card text never overwrites the entries held in the asset's
        // list.
        return new CardActionDescription
        {
            priority = _source.priority,
            actionDescriptionType = _source.actionDescriptionType,
            actionTitle = _source.actionTitle,
            actionDescription = _description,
            isDisabled = _source.isDisabled
        };
    }

    private void UpdateCurrentActionsList(ref List<CardActionDescription> _actionsList, CardActionDescription.CardActionType _actionDescriptionType)
    {
        // Uses the first configured entry of that type; a missing or disabled entry adds nothing.
        CardActionDescription actionDescription = cardActionsDescriptions.Find(x => x.actionDescriptionType == _actionDescriptionType);
        if(actionDescription != null && !actionDescription.isDisabled)
            _actionsList.Add(actionDescription);
    }
}
