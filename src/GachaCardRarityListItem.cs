/*
 * Draws one row of the gacha card breakdown: the card count and rarity name, both coloured by the
 * rarity's entry in colorsForRarity.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;
public class GachaCardRarityListItemData : Gfx2DListItemData
{
    public GachaBoxDefinition def;
}

public class GachaCardRarityListElem : Gfx2DListItem
{
    public Gfx2DMesh_Text countTxt;
    public Gfx2DMesh_Text rarityTxt;

    [System.Serializable]
    public class RarityColorPair 
    {
        public Rarity rarity;
        public Color color;
    }

    public List<RarityColorPair> colorsForRarity;

    public override void SetItem( Gfx2DListItemData itemData )
    {
        GachaCardRarityListItemData data = itemData as GachaCardRarityListItemData;
        // Matches on the rarity's integer value. If no colour pair is configured for it, the row's
        // texts are left untouched.
        RarityColorPair pair = colorsForRarity.Find(x => (int) x.rarity == data.def.rarity);
        if(pair != null) 
        {
            countTxt.SetColor(pair.color);
            rarityTxt.SetColor(pair.color);

            // Count is prefixed with X, so a refCount of 3 shows "X3".
            countTxt.SetText("X" + data.def.refCount);
            rarityTxt.SetText( pair.rarity.ToString() );
        }
    }
}
