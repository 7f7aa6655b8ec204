using UnityEngine;

/// <summary>
/// The pointer of a card being dragged onto a target (CardAbility): shown from Begin to the
/// release, it follows the drag and on release hands the enemy under the pointer to the card.
/// </summary>
public class CardAbilitySupport : Gfx2DComponent
{
	/// <summary>
	/// Placed where the pointer is.
	/// </summary>
	public Gfx2DRect pointerEnd;

	private CardAbility source;

	public CardAbility Source { get { return source; } }

	public void Begin(CardAbility source_, Vector2 position)
	{
		source = source_;
		gameObject.SetActive(true);
		OnDrag(position);
	}

	public void OnDrag(Vector2 position)
	{
		if (source == null || pointerEnd == null)
			return;
		pointerEnd.position = position;
		pointerEnd.UpdateFromElement();
	}

	public void OnPointerUp(Vector2 position)
	{
		CardAbility released = source;
		Exit();
		if (released != null)
			released.OnDrop(FindTargetAt(released, position));
	}

	/// <summary>
	/// The enemy ally or hero of the released card under the position, null if none.
	/// </summary>
	EntityInstance FindTargetAt(CardAbility released, Vector2 position)
	{
		SideLogic enemy = CardGameLogic.Instance.GetOtherPlayer(CardTools.GetCardFromListItem(released.CardItem).sideLogic);
		foreach (Gfx2DListItem item in enemy.ingame.ItemList)
		{
			if (item.Rect2D.GetRect().Contains(position))
				return CardTools.GetEntityFromListItem(item as EntityListItem);
		}
		foreach (Gfx2DListItem item in enemy.characters.ItemList)
		{
			if (item.Rect2D.GetRect().Contains(position))
				return CardTools.GetEntityFromListItem(item as EntityListItem);
		}
		return null;
	}

	/// <summary>
	/// Cancels a drag in progress.
	/// </summary>
	public void Exit()
	{
		source = null;
		gameObject.SetActive(false);
	}
}
