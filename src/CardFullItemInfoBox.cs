/*
 * Fills a card info panel from one card's data. For the card's type, class and rarity it looks up
 * a sprite and a name in cardInfoAssetRepresentation. When a sprite is found it is set; otherwise
 * that sprite's MeshRenderer is switched off, and the name text is set either way. It then
 * rebuilds actionsDescriptionList with the card's action descriptions from
 * cardActionsDescriptionAssets, capped at maxNoOfActions rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CardFullItemInfoBox : Gfx2DComponent
{
	public CardInfoAsset cardInfoAssetRepresentation;
    public CardActionsDescriptionAssets cardActionsDescriptionAssets;

	public Gfx2DMesh_Sprite cardTypeSprite;
	public Gfx2DMesh_Text cardTypeText;

	public Gfx2DMesh_Sprite cardClassSprite;
	public Gfx2DMesh_Text cardClassText;

	public Gfx2DMesh_Sprite cardRaritySprite;
	public Gfx2DMesh_Text cardRarityText;

	public UnityEvent showInfoBoxWithAnim;
	public UnityEvent showInfoBoxNoAnim;

	public Gfx2DListCtrlLite actionsDescriptionList;
	/// <summary>
	/// Caps how many action rows Setup adds: with 6 descriptions and the default 4, the loop adds
	/// entries 0 to 3 and drops the last two.
	/// </summary>
	public int maxNoOfActions = 4;

	public void Setup (CardFullItemData cardFullItemData)
	{
		//Setup the card type
		if(cardInfoAssetRepresentation.GetCardDescriptionBladeTypeRepresentationSprite(cardFullItemData.cardAsset.cardType) != null)
		{
			cardTypeSprite.SetSprite(cardInfoAssetRepresentation.GetCardDescriptionBladeTypeRepresentationSprite(cardFullItemData.cardAsset.cardType));
		}
		else
		{
			cardTypeSprite.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		cardTypeText.SetText(cardInfoAssetRepresentation.GetCardDescriptionBladeTypeRepresentationName(cardFullItemData.cardAsset.cardType));

		//Setup the card class
		if(cardInfoAssetRepresentation.GetCardClassRepresentationSprite(cardFullItemData.cardAsset.cardClass) != null)
		{
			cardClassSprite.SetSprite(cardInfoAssetRepresentation.GetCardClassRepresentationSprite(cardFullItemData.cardAsset.cardClass));
		}
		else
		{
			cardClassSprite.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		cardClassText.SetText(cardInfoAssetRepresentation.GetCardClassRepresentationName(cardFullItemData.cardAsset.cardClass));
		
		//Setup the card rarity
		if(cardInfoAssetRepresentation.GetCardRarityRepresentationSprite(cardFullItemData.cardAsset.rarity) != null)
		{
			cardRaritySprite.SetSprite(cardInfoAssetRepresentation.GetCardRarityRepresentationSprite(cardFullItemData.cardAsset.rarity));
		}
		else
		{
			cardRaritySprite.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		cardRarityText.SetText(cardInfoAssetRepresentation.GetCardRarityRepresentationName(cardFullItemData.cardAsset.rarity));

		// Cleared first so rows from a previous Setup call do not stay in the list alongside the
		// new card's rows.
		actionsDescriptionList.Clear();
		List<CardActionDescription> actionsDescriptionList_ = cardActionsDescriptionAssets.GetActionsDescriptionList(cardFullItemData.cardAsset);
		// A null list adds no rows, so the list stays empty after the Clear above.
		if (actionsDescriptionList_ != null)
		{
			for (int i = 0; i < Mathf.Min(maxNoOfActions, actionsDescriptionList_.Count); i++)
			{
				actionsDescriptionList.AddItem(new CardFullAbilityInfoItemData { cardActionDescription = actionsDescriptionList_[i] }, true);
			}
		}
	}
}
