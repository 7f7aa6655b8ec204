/// <summary>
/// Data of a card offered in the mulligan; selected means the player sends it back.
/// </summary>
public class MulliganCardData : CardListItemData
{
	public bool isSelected;

	public MulliganCardData(CardInstance cardInst_, OwnerType ownerType_)
		: base(cardInst_, ownerType_)
	{
		isSelected = false;
	}
}

/// <summary>
/// One card offered in the mulligan with the transport that moves it, where it lands when drawn
/// and whether it is to be redrawn.
/// </summary>
public class MulliganCardItem
{
	public DrawCardTransport transportAnim;
	public MulliganCard mulliganCard;
	public UnityEngine.Rect drawFromDeckTargetRect;
	public bool redrawCard;

	public MulliganCardItem(DrawCardTransport transportAnim_, MulliganCard mulliganCard_, UnityEngine.Rect drawFromDeckTargetRect_, bool redrawCard_)
	{
		transportAnim = transportAnim_;
		mulliganCard = mulliganCard_;
		drawFromDeckTargetRect = drawFromDeckTargetRect_;
		redrawCard = redrawCard_;
	}
}

/// <summary>
/// A card of the mulligan row. Pressing it marks it to be sent back, or keeps it again; its
/// highlight shows which.
/// </summary>
public class MulliganCard : CardListItem
{
	public MulliganWidget parentWidget;

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);

		// A tap on the card presses it (wired once, whoever wired it before).
		Gfx2DInputReceiverGeneric receiver = GetComponent<Gfx2DInputReceiverGeneric>();
		if (receiver != null)
		{
			receiver.onPointerClick.RemoveListener(OnPress);
			receiver.onPointerClick.AddListener(OnPress);
		}
	}

	public void OnPress()
	{
		MulliganCardData mulliganData = data as MulliganCardData;
		if (!isSelectable || parentWidget == null || mulliganData == null)
			return;

		mulliganData.isSelected = !mulliganData.isSelected;
		SetActiveSelectionHightlight(true);
		TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.TAP_CARD_MULIGAN);
	}

	/// <summary>
	/// The highlight shows the card kept or discarded; off hides it.
	/// </summary>
	public void SetActiveSelectionHightlight(bool bActive)
	{
		UISelectable selectable = GetComponent<UISelectable>();
		if (selectable == null)
			return;

		MulliganCardData mulliganData = data as MulliganCardData;
		SelectionContextId context = SelectionContextId.NONE;
		if (bActive && mulliganData != null)
			context = mulliganData.isSelected ? SelectionContextId.MULLIGAN_DISCARD : SelectionContextId.MULLIGAN_KEEP;
		selectable.SetHighlight(context);
	}
}
