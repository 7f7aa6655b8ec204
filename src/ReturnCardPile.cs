/*
 * Serializable pile choice; NONE is -1, so DISCARD_PILE is zero and the default.
 */
using System;

[Serializable]
public enum ReturnCardPile
{
    NONE = -1,
    DISCARD_PILE,
    DECK_PILE
}
