/*
 * Popup layouts; NO_BUTTONS is -1 and no member has value 0.
 */
using UnityEngine;


public enum GenericPopupLayoutEnum
{
    NO_BUTTONS = -1,
    ONE_BUTTON = 1,
    TWO_BUTTONS = 2,
    MESSAGE_BUTTONS = 3,
    TITLE_MESSAGE_BUTTONS = 4
}
