/*
 * Shows one card action as a list row, copying its title and description into two text meshes
 * after the base class stores the item data.
 */
using UnityEngine;

public class CardFullAbilityInfoItem : Gfx2DListItem {
    public Gfx2DMesh_Text title;
    public Gfx2DMesh_Text description;

    public override void SetItem(Gfx2DListItemData itemData) {
		base.SetItem(itemData);
		
		// Callers must pass CardFullAbilityInfoItemData, because any other type makes this cast
		// null.
		CardActionDescription cardActionDesc = (itemData as CardFullAbilityInfoItemData).cardActionDescription;

        title.SetText(cardActionDesc.actionTitle);
		description.SetText (cardActionDesc.actionDescription);
    }
}
