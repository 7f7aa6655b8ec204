using UnityEngine;
using UnityEngine.Events;
using MelmeVio.User;
using MelmeVio.Data;

/// <summary>
/// List item that hosts its own copy of the card prefab and shows inventory, badges, class and
/// rarity according to the data's ownerType.
/// </summary>
public class CardFullWithUIDetailsItem : Gfx2DListItem
{
	public GameObject cardInfoPrefab;
	public Gfx2DRect cardInfoHolder;
    private CardFullItem cardInfoPrefabInstance;
	
	public Gfx2DMesh_Sprite normalCardCopiesIcon;
	public Gfx2DMesh_Sprite upgradedCardCopiesIcon;
	public Gfx2DMesh_Text maxUpgradedCardCopiesText;
	public Gfx2DRect cardCopies;
	public Gfx2DRect inventoryDetails;

	public CardUpgradeBar upgradeBarsComp;
	public Gfx2DRect upgradeProgressBarFrame;

	public Gfx2DRect badgeNEW;
	public Gfx2DMesh_Sprite cardClassBadge;
	public CardViewClassName cardClassName;

	public CardInfoAsset cardInfoAssetRepresentation;
	public Gfx2DMesh_ColorMagnifiers meshColorMagnifier;

	//badge for deck
	public Gfx2DMesh_Text deckEditBadgeText;
	public Gfx2DRect deckEditBadge;

	//card locked message
	public GameObject cardLockedMessage;

	//card rarity
	public Gfx2DMesh_Text cardRarity;

	//Other Editor modifiable variables
	public float dragZOffset = -20.0f;

	//Local private variables
	private string badgeForDeckCardsText = string.Empty;
	private bool isGrayeOut;

	/// <summary>
	/// Gets the instantiated card info prefab
	/// </summary>
	/// <value>The instantiated card info prefab.</value>
	public CardFullItem GetInstatiatedCardInfo
	{
		get{ return cardInfoPrefabInstance; }
	}

	/// <summary>
	/// Sets the item.
	/// </summary>
	/// <param name="itemData">Item data.</param>
	public override void SetItem (Gfx2DListItemData itemData)
	{
		//Get ui card to use
		base.SetItem (itemData);
		// SetItem expects CardFullItemData. Any other data type makes fullCardData null and the
		// next line throws.
		CardFullItemData fullCardData = data as CardFullItemData;
		UICardInstance uiCardToSet = fullCardData.cardUIInst;

		//Init card data
		isDraggable = true;

		//Setup card info prefab
		SetupCardInfoPrefab (uiCardToSet);

		//Setup inventory
		SetupInventoryUIDetails(uiCardToSet.Asset,ShouldShowInventoryUI(fullCardData.ownerType));

		//Setup card badge
		SetupBadgeNEW(uiCardToSet.Asset,ShouldShowNewBadgeUI(fullCardData.ownerType));

		//Setup class details
		SetupClassDetails(uiCardToSet.Asset,ShouldShowClassDetailsUI(fullCardData.ownerType));

		//Setup card locked message
		SetupCardLockedMessage (false);

		//Setup card rarity text
		SetupCardRarityText (uiCardToSet.Asset,fullCardData.ownerType == EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK);

		//Hide / show things depending on ownership
		if (fullCardData.ownerType == EntityListItemData.OwnerType.COLLECTION_CARD_UNLOCK)
		{
			// Runs after the common setup so it overrides isDraggable = true and the earlier
			// hidden locked message. Locked cards can't be dragged but can still be selected.
			SetGrayscaleColorMagnifier();
			SetupCardLockedMessage(true);
			isDraggable = false;
			isSelectable = true;
		}
		else if(fullCardData.ownerType == EntityListItemData.OwnerType.EDIT_DECK)
		{
			// Applies the badge text and gray state stored earlier through SetupBadgeForDeckCards.
			UpdateBadgeForDeckCards();
		}

		//Disable in item 
		GetComponent<Gfx2DInputReceiverGeneric>().enabled = false;

		// The rewards summary hides the whole inventory block, whatever SetupInventoryUIDetails
		// chose for its children.
		if(fullCardData.ownerType == EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY)
		{
			inventoryDetails.gameObject.SetActive(false);	
		}
		else
		{
			inventoryDetails.gameObject.SetActive(true);	
		}

		//If owner is not of type collection, don't forget to refresh the rect2d
		if(!EntityListItemData.IsCardOwnerOfTypeCollection(fullCardData.ownerType))
		{
			Rect2D.RefreshLayout();	
		}
	}

	/// <summary>
	/// Gets the card asset.
	/// </summary>
	/// <returns>The card asset.</returns>
	public CardAsset GetCardAsset()
	{
		//Get ui card to use
		CardFullItemData fullCardData = data as CardFullItemData;
		CardInstance cardInstToSet = fullCardData.cardInst;
		UICardInstance uiCardToSet = fullCardData.cardUIInst;

		return uiCardToSet.Asset;
	}

	/// <summary>
	/// Setups the card info prefab.
	/// </summary>
	/// <param name="card">Card.</param>
	private void SetupCardInfoPrefab(UICardInstance card)
	{
		// Every call instantiates a new copy, and the field then points at the newest one.
		if(cardInfoPrefabInstance != null)
		{
			GameObject.Destroy(cardInfoPrefabInstance.gameObject);
		}
		cardInfoPrefabInstance = GameObject.Instantiate(cardInfoPrefab).GetComponent<CardFullItem>();
		cardInfoPrefabInstance.gameObject.SetActive(true);
		cardInfoPrefabInstance.Rect2D.SetParent(cardInfoHolder);
		// Centers the copy in the holder on x and y. z takes the copy's current world z, so its
		// depth carries over.
		cardInfoPrefabInstance.transform.localPosition = new Vector3(0,0,cardInfoPrefabInstance.transform.position.z);
		cardInfoPrefabInstance.transform.localScale = new Vector3(1,1,1);
		// The Rect2D must be resynced after the transform was set directly.
		cardInfoPrefabInstance.Rect2D.UpdateFromTransform();

		CardFullItemData fullCardData = data as CardFullItemData;

		//If owner is not of type collection, don't forget to refresh the rect2d
		if(!EntityListItemData.IsCardOwnerOfTypeCollection(fullCardData.ownerType))
		{
			cardInfoPrefabInstance.Rect2D.RefreshLayout();	
		}

		// The copy gets fresh data built from the card and owner type, not this item's data
		// object.
		cardInfoPrefabInstance.SetItem(new CardFullItemData(card,fullCardData.ownerType));
	}

	/// <summary>
	/// Setups the inventory UI details.
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="_shouldShow">Should show.</param>
	public void SetupInventoryUIDetails(CardAsset card,bool _shouldShow)
	{
		// Both start hidden. They stay hidden when _shouldShow is false, or when the card has no
		// upgrade details, isn't at max level and has zero copies.
		cardCopies.gameObject.SetActive(false);
		upgradeBarsComp.gameObject.SetActive(false);

		if(_shouldShow)
		{	
			bool hasUpgradeDetails = User.Instance.GetInventory.HasUpgradeDetailsForCard(card);

			if(!hasUpgradeDetails)
			{
				// -1 means no further upgrade. The bar component is shown without its progress
				// frame, together with the max-level text.
				if(StaticDataManager.Instance.GetCardsTableData.GetNextUpgradeForCard(card) == -1)
				{
					cardCopies.gameObject.SetActive(false);
					upgradeBarsComp.gameObject.SetActive(true);	
					upgradeProgressBarFrame.gameObject.SetActive(false);	
					
					//We have max upgrade for this card, so we show max upgrade text and not the card icons.
					if(card.rarity == Rarity.LEGENDARY)
					{
						// Legendary cards use the one-copy icon. All other rarities use the
						// two-copy icon.
						upgradedCardCopiesIcon.SetSprite(cardInfoAssetRepresentation.oneCardCopyIcon);
					}
					else
					{
						upgradedCardCopiesIcon.SetSprite(cardInfoAssetRepresentation.twoCardsCopyIcon);	
					}

					maxUpgradedCardCopiesText.gameObject.SetActive(true);	
					maxUpgradedCardCopiesText.SetText(LocalizedTextsManager.Instance.GetLocalizedText("TXT_MAX_LEVEL"));
				}
				else if(User.Instance.GetInventory.GetCardCnt(card) > 0) //if we don't have max upgrade show the card icons
				{
					cardCopies.gameObject.SetActive(true);	
					normalCardCopiesIcon.SetSprite(GetCardCopiesSpriteForCard(card));
					upgradeBarsComp.gameObject.SetActive(false);	
				}
			}
			else
			{
				// With upgrade details, the bars and frame are shown and the copies icon and
				// max-level text are hidden.
				maxUpgradedCardCopiesText.gameObject.SetActive(false);	
				cardCopies.gameObject.SetActive(false);

				//We show upgrade bars.
				upgradeBarsComp.Setup(card);	
				upgradeBarsComp.gameObject.SetActive(true);	
				upgradeProgressBarFrame.gameObject.SetActive(true);	
				if(card.rarity == Rarity.LEGENDARY)
				{
					upgradedCardCopiesIcon.SetSprite(cardInfoAssetRepresentation.oneCardCopyIcon);
				}
				else
				{
					upgradedCardCopiesIcon.SetSprite(cardInfoAssetRepresentation.twoCardsCopyIcon);	
				}
			}
		}
	}

	/// <summary>
	/// Setups the badge "N".
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="_shouldShow">If set to <c>true</c> should show.</param>
	public void SetupBadgeNEW(CardAsset card = null,bool _shouldShow = true)
	{
		// A null card falls back to this item's current data, so the badge can be refreshed later
		// without arguments.
		if(card == null)
		{
			card = GetCardAsset();	
		}

		// Shown only when both the flag is set and NewObjectManager still marks the card as new.
		badgeNEW.gameObject.SetActive(_shouldShow && NewObjectManager.Instance.IsNewItem(NewObjectManager.Object_Type.CARD,card.id));
	}

	/// <summary>
	/// Setups the class details (icon and class name)
	/// </summary>
	/// <param name="cardAsset">Card asset.</param>
	/// <param name="_shouldShow">If set to <c>true</c> should show.</param>
	private void SetupClassDetails(CardAsset cardAsset,bool _shouldShow)
	{
		cardClassBadge.gameObject.SetActive(_shouldShow);
		cardClassName.gameObject.SetActive(_shouldShow);

		if(_shouldShow)
		{
			// Uses CardViewManager's info asset, not the cardInfoAssetRepresentation field.
			cardClassBadge.SetSprite(CardViewManager.Instance.cardInfoAsset.GetCardClassRepresentationSprite(cardAsset.cardClass));
			cardClassName.SetClassName(cardAsset);
		}
	}

	/// <summary>
	///  Setups the card locked message.
	/// </summary>
	/// <param name="isGrayedOut">If set to <c>true</c> is gray scale showing a locked card.</param>
	private void SetupCardLockedMessage(bool isGrayedOut)
	{
		cardLockedMessage.SetActive(isGrayedOut);
	}

	/// <summary>
	/// Setups the card rarity text.
	/// </summary>
	/// <param name="_cardAsset">Card asset.</param>
	/// <param name="_isVisible">If set to <c>true</c> is visible.</param>
	private void SetupCardRarityText(CardAsset _cardAsset,bool _isVisible)
	{
		cardRarity.gameObject.SetActive(_isVisible);

		if(_isVisible)
		{
			cardRarity.SetText(CardViewManager.Instance.cardInfoAsset.GetCardRarityRepresentationName(_cardAsset.rarity));

			Gfx2DMeshTextModifier_FontColor_Simple fontColorMod = cardRarity.GetComponent<Gfx2DMeshTextModifier_FontColor_Simple>();
			if(fontColorMod != null)
			{
				Color rarityColor = CardViewManager.Instance.cardInfoAsset.GetCardRaritycolor(_cardAsset.rarity);
				// Alpha is forced to 1 whatever the stored rarity color holds. CreateMesh then
				// rebuilds the text so the new color appears.
				fontColorMod.SetColor(new Color(rarityColor.r, rarityColor.g, rarityColor.b,1.0f));
				cardRarity.CreateMesh();
			}
		}
	}

	/// <summary>
	/// Called when item is pressed.
	/// </summary>
	public void OnItemPressed()
	{
	}

	/// <summary>
	///  Handle Drag Start
	/// </summary>
	public override void OnStartDrag()
	{
		if(cardInfoPrefabInstance)
		{
			cardInfoPrefabInstance.OnStartDrag();
		}
	}

	/// <summary>
	///  Handle Drag End
	/// </summary>
	public override void OnEndDrag()
	{
		if(cardInfoPrefabInstance)
		{
			cardInfoPrefabInstance.OnEndDrag();
		}
	}

	/// <summary>
	/// If we Tap this card 
	/// </summary>
	public override void OnTap()
	{
		// During a menu tutorial, taps on the blocked steps return before base.OnTap, so the tap
		// has no effect at all.
		if (TutorialManager.Instance != null && TutorialManager.Instance.IsMenuTutorialOnScreen() && !IsTouchActiveForTutorial(TutorialManager.Instance.CurrentMenuTutorialStep)) {
			return;
		}

		base.OnTap();
		CardFullItemData fullCardData = data as CardFullItemData;
		UICardInstance uiCardToSet = fullCardData.cardUIInst;
		
		switch(fullCardData.ownerType)
		{
		case EntityListItemData.OwnerType.MAIN_COLLECTION:
		case EntityListItemData.OwnerType.EDIT_DECK:
		case EntityListItemData.OwnerType.DETAILS_WITH_INFO:
		case EntityListItemData.OwnerType.DETAILS_WITH_INFO_WITH_ANIM:
			CardFullItemData _fullCardData = data as CardFullItemData;
			UICardInstance _uiCardToSet = _fullCardData.cardUIInst;
			// Only these owner types clear the NEW badge on tap.
			SetItemSeen(_uiCardToSet.Asset);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns false for the tutorial steps in which tapping this item must be ignored.
	/// </summary>
	public bool IsTouchActiveForTutorial(TutorialMenuStep step) {
		switch (step) {
		case TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD:
		case TutorialMenuStep.DECK_EDIT_TUT_GO_TO_DECKS:
		case TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD:
		case TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD:
		case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD:
		case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD:
			return false;
		default:
			return true;
		}
	}

	public void SetItemSeen(CardAsset card)
	{
		// Marks the card seen only while the badge is visible. A hidden badge leaves the new flag
		// untouched.
		if (badgeNEW != null && badgeNEW.gameObject.activeInHierarchy)
		{
			NewObjectManager.Instance.SetItemSeen (NewObjectManager.Object_Type.CARD, card.id);
			badgeNEW.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the color magnifier on all card meshes.
	/// </summary>
	public void SetGrayscaleColorMagnifier()
	{
		meshColorMagnifier.SetColorMagnifiers();
	}

	/// <summary>
	/// Resets the color magnifier on all card meshes.
	/// </summary>
	public void ResetGrayscaleColorMagnifier()
	{
		meshColorMagnifier.ResetColorMagnifiers();
	}

	/// <summary>
	/// Updates the badge for deck cards.
	/// </summary>
	public void UpdateBadgeForDeckCards()
	{
		// Null or empty text hides the badge. The badge is activated and laid out only when it
		// isn't already active; after that only its text changes.
		if(badgeForDeckCardsText != null && badgeForDeckCardsText != string.Empty)
		{
			if(!deckEditBadge.gameObject.activeInHierarchy)
			{
				Debug.Log("         ------> Update badges");
				deckEditBadge.gameObject.SetActive(true);
				deckEditBadge.RefreshLayout();
			}
			
			deckEditBadgeText.SetText(badgeForDeckCardsText);
		}
		else
		{
			deckEditBadge.gameObject.SetActive(false);	
		}

		// Reapplied on every update, so this both sets and clears the gray look.
		if(isGrayeOut)
		{
			SetGrayscaleColorMagnifier();
		}	
		else
		{
			ResetGrayscaleColorMagnifier();
		}
	}

	/// <summary>
	/// Setups the badge for deck cards.
	/// </summary>
	/// <param name="badgeText">Badge text.</param>
	/// <param name="_isGrayedOut">If set to <c>true</c> is grayed out.</param>
	/// <param name="updateNow">If set to <c>true</c> update badge now.</param>
	public void SetupBadgeForDeckCards(string badgeText,bool _isGrayedOut,bool updateNow)
	{
		// Stored so that a later SetItem with EDIT_DECK can apply them when updateNow is false.
		isGrayeOut = _isGrayedOut;
		badgeForDeckCardsText = badgeText;

		if(updateNow)
		{
			UpdateBadgeForDeckCards();
		}
	}

	/// <summary>
	/// Checks if we should show inventory UI.
	/// </summary>
	/// <returns><c>true</c>, if show inventory UI was shoulded, <c>false</c> otherwise.</returns>
	/// <param name="_type">The type of thing we want to verify.</param>
	private bool ShouldShowInventoryUI(EntityListItemData.OwnerType _type)
	{
		switch(_type)
		{
		// These owner types hide both the copies icon and the upgrade bars.
		case EntityListItemData.OwnerType.UPGRADE_NO_COPIES:
		case EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK:
		case EntityListItemData.OwnerType.COLLECTION_CARD_UNLOCK:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Checks if we should show new badge UI (N).
	/// </summary>
	/// <returns><c>true</c>, if "new badge" UI should be shoulded, <c>false</c> otherwise.</returns>
	/// <param name="_type">The type of thing we want to verify.</param>
	private bool ShouldShowNewBadgeUI(EntityListItemData.OwnerType _type)
	{
		switch(_type)
		{
		case EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK:
		case EntityListItemData.OwnerType.REWARDS_SCREEN_SUMMARY:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Checks if we should show class details UI. (class Icon and class name)
	/// </summary>
	/// <returns><c>true</c>, if class details UI should be shoulded, <c>false</c> otherwise.</returns>
	/// <param name="_type">The type of thing we want to verify.</param>
	private bool ShouldShowClassDetailsUI(EntityListItemData.OwnerType _type)
	{
		switch(_type)
		{
		// Class icon and class name appear only on these rewards screens.
		case EntityListItemData.OwnerType.REWARDS_SCREEN:
		case EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Gets the card copies sprite icon ( 1 card or 2 cards (half filled or fully filled)).
	/// </summary>
	/// <returns>The card copies sprite for card.</returns>
	/// <param name="card">Card.</param>
	private Sprite GetCardCopiesSpriteForCard(CardAsset card)
	{
		int cardCopies = User.Instance.GetInventory.GetCardCnt(card);

		// One copy: legendary cards get the one-copy icon, others get the gray two-copy icon. Two
		// or more copies: every rarity gets the two-copy icon.
		if(card.rarity == Rarity.LEGENDARY)
		{
			if(cardCopies == 1)		//one copy of card
			{
				return cardInfoAssetRepresentation.oneCardCopyIcon;
			}
			else if(cardCopies > 1) //two copies of card
			{
				return cardInfoAssetRepresentation.twoCardsCopyIcon;
			}
		}
		else
		{
			if(cardCopies == 1)		//one copy of card
			{
				return cardInfoAssetRepresentation.twoCardsCopyGrayIcon;
			}
			else if(cardCopies > 1)	//two copies of card
			{
				return cardInfoAssetRepresentation.twoCardsCopyIcon;
			}
		}

		//cardCopies == 0.. should not arrive here
		//card is locked should not arrive here
		return cardInfoAssetRepresentation.oneCardCopyIcon;
	}
}
