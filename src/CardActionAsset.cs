/*
 * Asset for ACTION-type cards that maps its drain flag and return pile to and from a HelperCard.
 * PopulateHelper writes drain out as 1 or 0, and SetStats reads it back with any nonzero value
 * meaning true.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenuAttribute(fileName = "CardActionAsset", menuName = "CardGame/Cards/CardActionAsset", order = 0)]
public class CardActionAsset : CardAsset {
	public ReturnCardPile returnPile;
	
	public CardActionAsset() {
		cardType = CardType.ACTION;
	}
	
	public override void PopulateHelper(Helper help){
		HelperCard hcard = help as HelperCard;
		base.PopulateHelper(hcard);

		hcard.drain = hasDrain ? 1 : 0;
		hcard.returnPile = returnPile;
	}
	
	protected override void SetStats(Helper help) {
		HelperCard hcard = help as HelperCard;
		base.SetStats(hcard);

		hasDrain = hcard.drain != 0;
		returnPile = hcard.returnPile;
	}
}
