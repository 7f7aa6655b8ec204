/*
 * Row data holding the one card action description that CardFullAbilityInfoItem displays.
 */
using UnityEngine;

public class CardFullAbilityInfoItemData : Gfx2DListItemData {
	public CardActionDescription cardActionDescription;
}
