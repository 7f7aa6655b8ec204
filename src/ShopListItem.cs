/*
 * Fills one shop list column from its item data. SetItem picks which slots show from the data's
 * type, binds each buy button and fills the daily deals list; RefreshItem then writes the offers'
 * texts and prices into the slots SetItem filled. Each slot keeps its offer, so RefreshItem only
 * needs to run after SetItem.
 */
using System;
using GaltanoNativeIAP;
using MelmeVio.Data;
using UnityEngine;

/// <summary>
/// One column of the shop list: a single offer, two offers, or the daily deals. An offer's buy
/// button hands it to the shop window.
/// </summary>
public class ShopListItem : Gfx2DListItem
{
	[Serializable]
	public class ProductSlot
	{
		public GameObject root;
		public Gfx2DMesh_Text nameText;
		public Gfx2DMesh_Text descriptionText;
		public Gfx2DMesh_Text priceText;
		public MelmeVio.UI.UICost cost;
		public Gfx2DWindowButton buyButton;

		/// <summary>
		/// Set by SetSlot; null keeps the slot hidden and makes RefreshItem skip it.
		/// </summary>
		[NonSerialized]
		public ShopServer product;
	}

	public Gfx2DMesh_Text categoryTitle;

	public ShopListItem.ProductSlot columnSlot = new ShopListItem.ProductSlot();

	public ShopListItem.ProductSlot rowSlot1 = new ShopListItem.ProductSlot();

	public ShopListItem.ProductSlot rowSlot2 = new ShopListItem.ProductSlot();

	public Gfx2DListCtrlLite dealsList;

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		// At most one of these casts matches, since the three data classes derive from none of
		// each other; the others stay null, which hides their slots.
		ShopListItemColumnData column = itemData as ShopListItemColumnData;
		ShopListItemDoubleRowData rows = itemData as ShopListItemDoubleRowData;
		ShopListItemDailyDealsData deals = itemData as ShopListItemDailyDealsData;
		this.SetSlot(this.columnSlot, (column != null) ? column.product : null);
		this.SetSlot(this.rowSlot1, (rows != null) ? rows.product1 : null);
		this.SetSlot(this.rowSlot2, (rows != null) ? rows.product2 : null);
		string category = (column != null) ? column.category : ((rows != null) ? rows.category : null);
		// Daily-deals data gets false here, so its column shows no category title.
		bool isFirst = (column != null) ? column.isFirstInCategory : (rows != null && rows.isFirstInCategory);
		this.categoryTitle.gameObject.SetActive(isFirst);
		this.categoryTitle.SetText(isFirst ? category : string.Empty);
		this.dealsList.gameObject.SetActive(deals != null);
		// Cleared on every call so deals from earlier data don't remain.
		this.dealsList.Clear();
		if (deals != null)
		{
			foreach (Deal deal in deals.deals.collection)
			{
				this.dealsList.AddItem(new ItemDailyDealData(deal), false);
			}
			this.dealsList.Rect2D.RefreshLayout();
		}
	}

	/// <summary>
	/// Shows the offers' names, descriptions and, for store products, their store prices, which the
	/// offers keep for the purchase; an offer bought with in-game currency shows its cost.
	/// </summary>
	public void RefreshItem()
	{
		foreach (ShopListItem.ProductSlot slot in new ShopListItem.ProductSlot[] { this.columnSlot, this.rowSlot1, this.rowSlot2 })
		{
			if (slot.product == null)
			{
				continue;
			}
			slot.nameText.SetText(slot.product.name);
			slot.descriptionText.SetText(slot.product.firstRowDescription);
			// Only offers with a store product key ask the store for a price; others get null and
			// an empty price text.
			IAPPrice price = (slot.product.productKey.Length > 0) ? IAPManager.Instance.GetPrice(slot.product) : null;
			if (price != null)
			{
				// A missing store price leaves any earlier iapPrice in place.
				slot.product.iapPrice = price;
			}
			slot.priceText.SetText((price == null) ? string.Empty : (price.displayCurrency + price.cost));
			slot.cost.gameObject.SetActive(slot.product.priceType == ShopItem_PriceType.IN_GAME_CURRENCY);
			if (slot.cost.gameObject.activeSelf)
			{
				slot.cost.Init((Reward)slot.product.price);
			}
		}
	}

	private void SetSlot(ShopListItem.ProductSlot slot, ShopServer product)
	{
		slot.product = product;
		slot.root.SetActive(product != null);
		// Removing first keeps a reused slot from also buying the offer it held before.
		slot.buyButton.onClick.RemoveAllListeners();
		if (product != null)
		{
			// The handler captures this call's product; the shop window is looked up among the
			// item's parents at click time.
			slot.buyButton.onClick.AddListener(delegate
			{
				base.GetComponentInParent<MenuShopWndContent>().OnBuyProduct(product);
			});
		}
	}
}
