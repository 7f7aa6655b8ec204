/*
 * Delegate type whose handlers receive one CardInstance and return nothing.
 */
using UnityEngine;

public delegate void CardListEntity_AddItemDelegate(CardInstance cardInst);
