/*
 * Shows one card in a details window, using the MenuCardDetailsWndContext held on the same game
 * object. On open it builds either the plain full card prefab, with the unlock tip shown, or the
 * prefab with inventory details, with the tip hidden. In both cases it places the card under
 * cardHolder and fills it from the context's card. The upgrade window's completion event sets the
 * upgraded flag, which OnOpenComplete reads the next time this window finishes opening.
 */
using MelmeVio.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuCardDetailsWndContent : MenuWindowContent
{
	public GameObject cardPrefab;
    public GameObject cardUiDetailsPrefab;

    public Gfx2DRect cardHolder;
    public GameObject cardUnlockTipObj;

    CardFullItem cardPrefabInstance;
    CardFullWithUIDetailsItem cardWithDetails;

    MenuCardDetailsWndContext _context;
    bool upgraded;

    /// <summary>
    /// The context is read from the context holder on first access and then cached. When there is
    /// no holder, or its context is another type, the result stays null and the lookup runs again
    /// on the next access.
    /// </summary>
    MenuCardDetailsWndContext GetContext
	{
		get
		{
			if(_context == null)
			{
				Gfx2DWindowContextHolder holder = gameObject.GetComponent<Gfx2DWindowContextHolder>();
				_context = holder == null ? null : (holder.context as MenuCardDetailsWndContext);
			}
			return _context;
		}
	}

	public override void OnOpen()
	{
		base.OnOpen();

		// The lines below use the context without a null check of their own.
		Util.Assert(GetContext != null, "Card Details menu not properly configured. Missing context!");

        if (GetContext.showInventoryDetails)
		{
			SetupCardUIWithDetails(GetContext.card);
			cardUnlockTipObj.SetActive(false);
		}
		else
		{
			SetupCardUI(GetContext.card);
			cardUnlockTipObj.SetActive(true);
		}

		Rect2D.RefreshLayout();
	}

	private void SetupCardUI(UICardInstance card)
	{

        cardPrefabInstance = GameObject.Instantiate(cardPrefab).GetComponent<CardFullItem>();
        cardPrefabInstance.gameObject.SetActive(true);
        cardPrefabInstance.Rect2D.SetParent(cardHolder);
		// X and y are centred on the holder, and z takes the instance's world z as read after
		// parenting. The 2D rect is then synced from the transform.
		cardPrefabInstance.transform.localPosition = new Vector3(0, 0, cardPrefabInstance.transform.position.z);
		cardPrefabInstance.transform.localScale = new Vector3(1, 1, 1);
		cardPrefabInstance.Rect2D.UpdateFromTransform();
		cardPrefabInstance.Rect2D.RefreshLayout();

		CardFullItemData cardFullItemData = new CardFullItemData(card, EntityListItemData.OwnerType.DETAILS_WITH_INFO);
        
		cardPrefabInstance.SetItem(cardFullItemData);

		// For legendary cards, each masking rect under topSide gets its maskId raised by one; for
		// example, 3 becomes 4.
		if((cardPrefabInstance.data as CardFullItemData).cardAsset.rarity == Rarity.LEGENDARY)
		{
			Gfx2DRect[] componentsInChildren1 = cardPrefabInstance.topSide.GetComponentsInChildren<Gfx2DRect>();
			for (int index = 0; index < componentsInChildren1.Length; ++index)
			{
				if (componentsInChildren1[index].isMask)
					++componentsInChildren1[index].maskId;
			}
		}
	}

	public void OnGoToShopBtnPressed()
	{
		WindowManager.Instance.OpenShopMenuAsync();
	}

	/// <summary>
	/// The upgrade button: a held card with a next level opens in the upgrade window. Once upgraded,
	/// these details of the old card close as soon as they are on top again.
	/// </summary>
	public void OnUpgradeBtnPressed()
	{
		// Nothing opens when the inventory has no upgrade details for this card's asset.
		if (MelmeVio.User.User.Instance.GetInventory.HasUpgradeDetailsForCard(GetContext.card.asset))
		{
			var context = new MenuCardUpgradeWndContext { card = GetContext.card, onUpgradeComplete = new UnityEventWithCardAsset() };
			// The listener ignores the card it is passed and only records that an upgrade
			// happened.
			context.onUpgradeComplete.AddListener(card => upgraded = true);
			WindowManager.Instance.OpenWindow("cardUpgradeMenu", false, context);
		}
	}

	public override void OnOpenComplete()
	{
		base.OnOpenComplete();
		if (upgraded)
		{
			WindowManager.Instance.CloseWindow(true);
		}
	}

	/// <summary>
	/// Leaving resumes the window below, so a collection there shows its cards as they are now.
	/// </summary>
	public override void OnKeyBackPressed()
	{
		WindowManager.Instance.CloseWindow(true);
	}

	private void SetupCardUIWithDetails(UICardInstance card)
	{
		// This uses the same placement and legendary mask handling as SetupCardUI, but on the
		// details prefab, so the card data and top side are read through GetInstatiatedCardInfo.
		cardWithDetails = GameObject.Instantiate(cardUiDetailsPrefab).GetComponent<CardFullWithUIDetailsItem>();
		cardWithDetails.gameObject.SetActive(true);
		cardWithDetails.Rect2D.SetParent(cardHolder);
		cardWithDetails.transform.localPosition = new Vector3(0, 0, cardWithDetails.transform.position.z);
		cardWithDetails.transform.localScale = new Vector3(1, 1, 1);
		cardWithDetails.Rect2D.UpdateFromTransform();
		cardWithDetails.Rect2D.RefreshLayout();

		CardFullItemData cardFullItemData = new CardFullItemData(card, EntityListItemData.OwnerType.DETAILS_WITH_INFO);

		cardWithDetails.SetItem(cardFullItemData);

		if ((cardWithDetails.GetInstatiatedCardInfo.data as CardFullItemData).cardAsset.rarity == Rarity.LEGENDARY)
		{
			Gfx2DRect[] componentsInChildren1 = cardWithDetails.GetInstatiatedCardInfo.topSide.GetComponentsInChildren<Gfx2DRect>();
			for (int index = 0; index < componentsInChildren1.Length; ++index)
			{
				if (componentsInChildren1[index].isMask)
					++componentsInChildren1[index].maskId;
			}
		}
	}

}
