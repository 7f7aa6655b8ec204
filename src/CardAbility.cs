using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch handling of a card that acts when dragged: an ally or a hero dragged onto an enemy
/// attacks it; a hero's ability button used by a tap, or by a drag onto a target when the ability
/// selects one. While dragging, the widget's selection helper follows the pointer and takes the
/// release. The bot drives the same calls.
/// </summary>
public class CardAbility : Gfx2DInputReceiverBase
{
	private bool touching;

	public CardAbilitySupport selectionHelper
	{
		get { return CardGameLogic.Instance.widget.abilitySupport; }
	}

	public CardListItem CardItem
	{
		get { return GetComponentInParent<CardListItem>(); }
	}

	CardInstance Card
	{
		get { return CardTools.GetCardFromListItem(CardItem); }
	}

	/// <summary>
	/// The ability button of a hero; everywhere else the card attacks.
	/// </summary>
	public bool IsHeroAbility
	{
		get
		{
			CharacterListItem characterItem = CardItem as CharacterListItem;
			return characterItem != null && ReferenceEquals(characterItem.cardAbility, this);
		}
	}

	bool CanUse()
	{
		CardInstance card = Card;
		SideLogic side = card.sideLogic;
		return side.IsCurrent()
			&& side.CurrentCard == null
			&& side.CanPlayCard(card, IsHeroAbility ? SideLogic.PlayCardPurpose.GENERIC : SideLogic.PlayCardPurpose.MANUAL_ATTACK) == SideLogic.PlayCardStatus.OK;
	}

	public void OnTouchDown(Vector2 position)
	{
		touching = enabled && CanUse();
	}

	/// <summary>
	/// Leaving the card starts the drag towards a target, unless the ability needs none.
	/// </summary>
	public void OnTouchDrag(Vector2 position)
	{
		if (!touching || Rect2D.GetRect().Contains(position))
			return;
		if (IsHeroAbility && !Card.HasAnyManualSelection())
			return;
		selectionHelper.Begin(this, position);
	}

	/// <summary>
	/// A successful release of an ability that needs no drag uses it.
	/// </summary>
	public void OnTouchUp(Vector2 position, bool bSuccess)
	{
		if (selectionHelper.Source == this)
			selectionHelper.Exit();
		if (touching && bSuccess && IsHeroAbility)
			UseAbility();
		touching = false;
	}

	/// <summary>
	/// The release of a drag: an ability is used, an attack goes to the enemy under the pointer.
	/// </summary>
	public void OnDrop(EntityInstance target)
	{
		if (!touching)
			return;
		touching = false;

		if (IsHeroAbility)
		{
			// A person's drop on a target its first manual action may take chooses that target
			// (a bot's choices come from its plan).
			CardInstance card = Card;
			List<UISelectable> targets = CardTools.FilterSelectablesForFirstManualSelection(card, card);
			if (!card.sideLogic.IsBot() && target is CardInstance && targets != null && targets.Exists(s => CardTools.GetEntityFromSelectable(s) == target))
				card.sideLogic.CurrentForcedTargets.Add(target as CardInstance);
			UseAbility();
		}
		else if (target != null)
		{
			CardInstance card = Card;
			card.sideLogic.PlayerActionEventQueue.Enqueue(new AttackEvent(card, target));
		}
	}

	void UseAbility()
	{
		CardInstance card = Card;
		card.sideLogic.CurrentCard = card;
	}

	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return inputType == Gfx2DInputTypeEnum.down || inputType == Gfx2DInputTypeEnum.drag
			|| inputType == Gfx2DInputTypeEnum.up || inputType == Gfx2DInputTypeEnum.cancelDrag;
	}

	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch (inputType)
		{
			case Gfx2DInputTypeEnum.down:
				Gfx2DInputManager.CaptureInput(this, this);
				OnTouchDown(canvasPosition);
				break;
			case Gfx2DInputTypeEnum.drag:
				if (selectionHelper.Source == this)
					selectionHelper.OnDrag(canvasPosition);
				else
					OnTouchDrag(canvasPosition);
				break;
			case Gfx2DInputTypeEnum.up:
			case Gfx2DInputTypeEnum.cancelDrag:
				Gfx2DInputManager.ReleaseInput(this, this);
				if (selectionHelper.Source == this && inputType == Gfx2DInputTypeEnum.up)
					selectionHelper.OnPointerUp(canvasPosition);
				else
					OnTouchUp(canvasPosition, inputType == Gfx2DInputTypeEnum.up && Rect2D.GetRect().Contains(canvasPosition));
				break;
		}
		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}
}
