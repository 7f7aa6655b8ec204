using UnityEngine;

// base class for entities like Character, Card, Weapon, etc.
// these objects don't contribute to the game state directly (i.e. through a state machine)
// but instead observe whats going on and sometimes reflect changes to Logic in their own presentation.
// note that these shouldn't contain any states.


public class Entity
{
    protected SideLogic sideLogic;

    public Entity(SideLogic sideLogic_)
    {
        sideLogic = sideLogic_;
    }

    public virtual void Refresh()
    {
    }

	public virtual bool HasWidget()
	{
		return false;
	}
}

/// <summary>
/// Holds at most one location card. Adding a card replaces the previous one.
/// </summary>
public class LocationCardEntity : Entity
{
    Gfx2DRect cardSupport;
    CardListItem cardItem;
    CardInstance cardInst;

    public LocationCardEntity(SideLogic sideLogic)
        : base(sideLogic)
    {
        cardSupport = null;
        cardItem = null;
        cardInst = null;
    }

    public void Add(CardInstance card)
    {
        Util.Assert(card != null);

        var oldLoc = cardInst;
        cardInst = card;
        var newLoc = cardInst;

        // Only a real replacement is reported. Placing the first card, or re-adding the same
        // instance, raises no OnChangeLocation.
        if (oldLoc != null && !ReferenceEquals(oldLoc, newLoc))
        {
            CardGameLogic.Instance.OnChangeLocation(oldLoc, newLoc);
        }

        this.Refresh();
    }


    public CardInstance Item
    {
        get { return cardInst; }
    }

    public override void Refresh()
    {
        base.Refresh();

        // Needs both a widget and a card. cardSupport is always set when cardItem exists.
        if (cardItem != null && cardInst != null)
        {
            cardItem.SetItem(new CardListItemData(cardInst, EntityListItemData.OwnerType.LOCATION));
            cardSupport.RefreshLayout();
        }
    }

    public void SetWidgets(Gfx2DRect cardSupport_, GameObject cardPrefab_)
    {
        // A null support destroys the card widget but keeps cardSupport and the card. A later call
        // with a support creates a new item.
        if (cardSupport_ == null)
        {
            if (cardItem != null)
            {
                Util.Destroy(cardItem.gameObject);
                cardItem = null;
            }
        }
        else
        {
            Util.Assert(cardPrefab_ != null);
            cardSupport = cardSupport_;
            if (cardItem == null)
            {
                cardItem = Object.Instantiate(cardPrefab_).GetComponent<CardListItem>();
                cardItem.transform.SetParent(cardSupport.transform);
                cardItem.gameObject.SetActive(true);
            }

            Refresh();
        }
    }

    public override bool HasWidget()
    {
        return cardItem != null;
    }
}
