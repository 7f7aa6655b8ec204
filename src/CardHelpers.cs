/*
 * Holds the sub-type targeted by the current card action, starting at NONE.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardHelpers
{
    public CardSubType CurrentActionTargetType { get; set; }
    
    public CardHelpers()
    {
        CurrentActionTargetType = CardSubType.NONE;
    }
}
