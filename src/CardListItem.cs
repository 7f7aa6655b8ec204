using UnityEngine;

/// <summary>
/// List item showing one card of the battle. It follows its card's attribute and entity changes
/// and hands them to the card's view (CardViewSelector on the same object).
/// </summary>
public class CardListItem : EntityListItem
{
	/// <summary>
	/// True while an effect plays on this card; the sides wait for it before going on.
	/// </summary>
	[System.NonSerialized] public bool m_IsPlayingEffects;

	private CardInstance observedCard;

	CardViewSelector ViewSelector { get { return GetComponent<CardViewSelector>(); } }

	public override void SetItem(Gfx2DListItemData itemData)
	{
		StopObserving();
		base.SetItem(itemData);

		CardListItemData cardData = data as CardListItemData;
		if (cardData == null || cardData.cardInst == null)
			return;

		observedCard = cardData.cardInst;
		observedCard.AddChangedDelegate(OnAttributeChanged);
		observedCard.AddOnChangeDelegate(OnEntityChanged);

		if (ViewSelector != null)
		{
			ViewSelector.SetCurrentView(this, observedCard.asset, cardData.ownerType, IsTurned(cardData));
		}
		RefreshLocked();
	}

	/// <summary>
	/// Cards in the hand of the upper table are shown from the back, unless the game asset asks to
	/// show the bot's hand.
	/// </summary>
	bool IsTurned(CardListItemData cardData)
	{
		SideLogic side = cardData.cardInst.sideLogic;
		return cardData.ownerType == EntityListItemData.OwnerType.HAND
			&& side != null && side.Widget != null && !side.Widget.IsOnLowerTable()
			&& !CardGameLogic.Instance.CardGameAsset.debugViewBotHand;
	}

	void StopObserving()
	{
		if (observedCard != null)
		{
			observedCard.RemoveChangedDelegate(OnAttributeChanged);
			observedCard.RemoveChangeDelegate(OnEntityChanged);
			observedCard = null;
		}
	}

	void OnAttributeChanged(AttributeInstance attrib, int delta, int oldValue, ModificationType modType)
	{
		if (ViewSelector != null)
			ViewSelector.OnAttributeChanged(attrib, delta, oldValue, modType);
	}

	void OnEntityChanged()
	{
		if (ViewSelector != null)
			ViewSelector.OnEntityChanged();
	}

	public override void RefreshContent()
	{
		if (ViewSelector != null)
			ViewSelector.Refresh();
	}

	public void RefreshLocked()
	{
		if (ViewSelector != null)
			ViewSelector.RefreshLocked();
	}

	public GameObject GetSelectionPrefab()
	{
		return ViewSelector == null ? null : ViewSelector.GetSelectionPrefab();
	}

	public GameObject GetSelectionSpecialPrefab()
	{
		return ViewSelector == null ? null : ViewSelector.GetSelectionSpecialPrefab();
	}

	/// <summary>
	/// The card's own ability (an ally's attack drag) follows the value.
	/// </summary>
	public virtual void SetEnableAbility(bool bValue)
	{
		CardAbility cardAbility = GetComponent<CardAbility>();
		if (cardAbility != null)
			cardAbility.enabled = bValue;
	}

	protected virtual void OnDestroy()
	{
		StopObserving();
	}
}
