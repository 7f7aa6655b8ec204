/*
 * Delegate type whose handlers receive only an int index, not a CardInstance.
 */
using UnityEngine;

public delegate void CardListEntity_RemoveItemDelegate(int index);
