using System.Collections.Generic;
using MelmeVio.User;
using UnityEngine;

/// <summary>
/// The cards of one class bookmark in a collection: the player's cards of that class which pass
/// the mana, type and rarity filters, by cost then name. A tap opens the card's details. Changes
/// the bookmarks must follow are flagged for CardsCollectionCommon.
/// </summary>
public class CardsCollectionCommonPage : MonoBehaviour
{
	/// <summary>
	/// The mana filter's "no filter" value.
	/// </summary>
	public const int ALL_FILTERS = -1;

	public Gfx2DListCtrlLiteDrag cardsListDraw;

	[HideInInspector]
	public bool checkClassChange;

	[HideInInspector]
	public bool checkClassesAfterFilters;

	[HideInInspector]
	public ClassBookmarkType currentClassBookmark = ClassBookmarkType.Invalid;

	/// <summary>
	/// The list index of the card a deck edit tutorial points at.
	/// </summary>
	[HideInInspector]
	public int idxOfAutoScrolledElem;

	private List<ClassBookmarkType> m_classes = new List<ClassBookmarkType>();

	private MenuCollectionType m_menuType;

	private int m_manaFilter = ALL_FILTERS;

	private int m_typeFilter = (int)CardType.NONE;

	private int m_rarityFilter = (int)Rarity.NONE;

	public void Setup(List<ClassBookmarkType> classes, MenuCollectionType menuType)
	{
		this.m_classes = new List<ClassBookmarkType>(classes);
		this.m_menuType = menuType;
		this.m_manaFilter = ALL_FILTERS;
		this.m_typeFilter = (int)CardType.NONE;
		this.m_rarityFilter = (int)Rarity.NONE;
		this.cardsListDraw.onTap.RemoveListener(this.OnCardTapped);
		this.cardsListDraw.onTap.AddListener(this.OnCardTapped);
		this.currentClassBookmark = this.FirstEnabledClass();
		this.FillList();
	}

	public static bool IsCardNew(CardAsset card)
	{
		return NewObjectManager.Instance.IsNewItem(NewObjectManager.Object_Type.CARD, card.id);
	}

	public bool IsBookmarkTypeEnabled(ClassBookmarkType type)
	{
		return this.CardsOfType(type, true).Count > 0;
	}

	public bool HasNewCardsOfType(ClassBookmarkType type)
	{
		return this.CardsOfType(type, false).Exists(IsCardNew);
	}

	public bool HasUpgradeReadyCardsOfType(ClassBookmarkType type)
	{
		return this.CardsOfType(type, false).Exists(CardUpgradeBar.IsUpgradeReady);
	}

	public void OnClassChanged(ClassBookmarkType type)
	{
		this.currentClassBookmark = type;
		this.FillList();
	}

	/// <summary>
	/// When no card of the current class passes the new filters, the first class with some is
	/// taken and checkClassChange set.
	/// </summary>
	public void OnFiltersChanged(int mana, int type, int rarity)
	{
		this.m_manaFilter = mana;
		this.m_typeFilter = type;
		this.m_rarityFilter = rarity;
		if (!this.IsBookmarkTypeEnabled(this.currentClassBookmark))
		{
			ClassBookmarkType first = this.FirstEnabledClass();
			if (first != this.currentClassBookmark)
			{
				this.currentClassBookmark = first;
				this.checkClassChange = true;
			}
		}
		this.checkClassesAfterFilters = true;
		this.FillList();
	}

	public void OpenCardDetailsForCard(UICardInstance card)
	{
		MenuCardDetailsWndContext context = new MenuCardDetailsWndContext();
		context.card = card;
		context.showInventoryDetails = User.Instance.GetInventory.GetCardCnt(card.asset) > 0;
		WindowManager.Instance.OpenWindow("cardDetailsMenu", false, context);
	}

	public void SetupNewBadgeForVisibleCard(CardAsset card)
	{
		CardFullWithUIDetailsItem item = this.FindItem(card);
		if (item != null)
		{
			item.SetupBadgeNEW(card, true);
		}
	}

	public void UpdateCardsBadgesInDeckEdit(CardAsset card, string badgeText, bool isGrayedOut)
	{
		CardFullWithUIDetailsItem item = this.FindItem(card);
		if (item != null)
		{
			CardsCollectionTemplateItemData data = (CardsCollectionTemplateItemData)item.data;
			data.badgeText = badgeText;
			data.isGrayedOut = isGrayedOut;
			item.SetupBadgeForDeckCards(badgeText, isGrayedOut, true);
		}
	}

	public void OnMenuTutorialSequenceFinished()
	{
		this.cardsListDraw.ActivateAllElementsInput();
	}

	/// <summary>
	/// The add-card tutorial: only the first card that is not greyed out takes input.
	/// </summary>
	public void OnTutorialDeckEditAddCardActivated()
	{
		List<Gfx2DListItem> items = this.cardsListDraw.itemList;
		this.idxOfAutoScrolledElem = Mathf.Max(0, items.FindIndex((Gfx2DListItem it) => !((CardsCollectionTemplateItemData)it.data).isGrayedOut));
		this.cardsListDraw.DeactivateAllElementsInput();
		if (this.idxOfAutoScrolledElem < items.Count)
		{
			this.cardsListDraw.ActivateElementInput(this.idxOfAutoScrolledElem);
		}
	}

	/// <summary>
	/// Taps the menu tutorial on screen blocks are ignored.
	/// </summary>
	private void OnCardTapped()
	{
		Gfx2DListItem item = this.cardsListDraw.itemList[this.cardsListDraw.SelectedIndex];
		CardFullWithUIDetailsItem cardItem = item.GetComponent<CardFullWithUIDetailsItem>();
		CardsCollectionTemplateItemData data = (CardsCollectionTemplateItemData)item.data;
		if (TutorialManager.Instance.IsMenuTutorialOnScreen() && cardItem != null && !cardItem.IsTouchActiveForTutorial(TutorialManager.Instance.CurrentMenuTutorialStep))
		{
			return;
		}
		// The upgrade tutorial's tap on a card: its next step waits in the windows the card leads to.
		if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGRADE_TUT_GO_TO_CARD_UPGRADE)
		{
			TutorialManager.Instance.ValidateStep(TutorialMenuStep.UPGRADE_TUT_GO_TO_CARD_UPGRADE);
		}
		if (data.onItemTap != null)
		{
			data.onItemTap(data.cardUIInst);
		}
	}

	private ClassBookmarkType FirstEnabledClass()
	{
		int idx = this.m_classes.FindIndex(this.IsBookmarkTypeEnabled);
		return (idx >= 0) ? this.m_classes[idx] : ((this.m_classes.Count > 0) ? this.m_classes[0] : ClassBookmarkType.Invalid);
	}

	/// <summary>
	/// The player's cards of the bookmark's class, filtered or not, by cost then name.
	/// </summary>
	private List<CardAsset> CardsOfType(ClassBookmarkType type, bool filtered)
	{
		List<CardAsset> cards = User.Instance.GetInventory.card_inventory.GetCardAssetList().FindAll((CardAsset c) => c.cardClass.ToClassBookmark() == type && (!filtered || this.PassesFilters(c)));
		cards.Sort((CardAsset a, CardAsset b) => (a.cost != b.cost) ? a.cost.CompareTo(b.cost) : string.CompareOrdinal(a.displayName, b.displayName));
		return cards;
	}

	private bool PassesFilters(CardAsset card)
	{
		return (this.m_manaFilter == ALL_FILTERS || card.cost == this.m_manaFilter) && (this.m_typeFilter == (int)CardType.NONE || (int)card.cardType == this.m_typeFilter) && (this.m_rarityFilter == (int)Rarity.NONE || (int)card.rarity == this.m_rarityFilter);
	}

	private void FillList()
	{
		EntityListItemData.OwnerType owner = (this.m_menuType == MenuCollectionType.DECK_EDIT) ? EntityListItemData.OwnerType.EDIT_DECK : EntityListItemData.OwnerType.MAIN_COLLECTION;
		this.cardsListDraw.Clear();
		foreach (CardAsset card in this.CardsOfType(this.currentClassBookmark, true))
		{
			this.cardsListDraw.AddItem(new CardsCollectionTemplateItemData(new CardFullItemData(card, owner), false, null, this.OpenCardDetailsForCard), false);
		}
		// The upgrade tutorial's one target is the first card ready for an upgrade; on its step no
		// other card takes a tap.
		Gfx2DListItem ready = this.cardsListDraw.itemList.Find((Gfx2DListItem it) => CardUpgradeBar.IsUpgradeReady(((CardFullItemData)it.data).cardAsset));
		bool upgradeStep = TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGRADE_TUT_GO_TO_CARD_UPGRADE;
		foreach (Gfx2DListItem item in this.cardsListDraw.itemList)
		{
			ActiveTutorialComponent target = item.GetComponent<ActiveTutorialComponent>();
			if (target != null && target.activeTutorialTargetId == ActiveTutorialTargetIdEnum.CardsCollectionCard && item != ready)
			{
				target.activeTutorialTargetId = ActiveTutorialTargetIdEnum.None;
				item.isSelectable = !upgradeStep;
			}
		}
		this.cardsListDraw.Rect2D.RefreshLayout();
	}

	private CardFullWithUIDetailsItem FindItem(CardAsset card)
	{
		Gfx2DListItem item = this.cardsListDraw.itemList.Find((Gfx2DListItem it) => ((CardFullItemData)it.data).cardAsset == card);
		return (item == null) ? null : item.GetComponent<CardFullWithUIDetailsItem>();
	}
}
