/*
 * A card asset whose constructor marks each instance as a location card.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "CardLocationAsset", menuName = "CardGame/Cards/CardLocationAsset")]
public class CardLocationAsset : CardAsset
{
	public CardLocationAsset() : base()
	{
		cardType = CardType.LOCATION;
	}
}
