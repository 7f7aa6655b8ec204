/*
 * Tracks the cards placed on one side and, while a parent widget is set, a matching card widget
 * for each. Add always records the card but builds a widget only when a parent exists. Clearing
 * the parent empties both lists and destroys the widgets. Remove and FindCardWidget find the
 * widget by the card it shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class SideEntity : Entity
{
    Gfx2DRect parent;
    List<CardListItem> cardItems;
    List<CardInstance> cardInsts;

    public SideEntity(SideLogic sideLogic_)
        : base(sideLogic_)
    {
        cardItems = new List<CardListItem>();
        cardInsts = new List<CardInstance>();
    }

    public void SetWidget(Gfx2DRect widget)
    {
        parent = widget;
        if (parent == null)
        {
            cardInsts.Clear();
            foreach (var cardItem in cardItems)
            {
                Util.Destroy(cardItem.gameObject);
            }
            cardItems.Clear();
        }
    }

    public void Add(CardInstance cardInst, Vector2 position, Vector2 size, EntityListItemData.OwnerType ownerType)
    {
        cardInsts.Add(cardInst);

        if (parent != null)
        {
            CardListItem template = CardGameLogic.Instance.widget.cardTemplate;
            // A copy of the shared card template is placed under the parent at the given position
            // and size. It is then bound to the card with its owner type.
            CardListItem cardItem = Object.Instantiate(template.gameObject).GetComponent<CardListItem>();
            cardItem.transform.SetParent(parent.transform);
            cardItem.gameObject.SetActive(true);
            Gfx2DRect rect = cardItem.GetComponent<Gfx2DRect>();
            rect.position = position;
            rect.size = size;
            rect.RefreshLayout();
            cardItem.SetItem(new CardListItemData(cardInst, ownerType));
            cardItems.Add(cardItem);
        }
    }

    public void Remove(CardInstance cardInst)
    {
        Util.Assert(cardInst != null);

        var ci = cardItems.Find((card) => ReferenceEquals(CardTools.GetCardFromListItem(card), cardInst));

        // The two lists must agree: a card is tracked exactly when a widget shows it. This holds
        // only for cards added while a parent was set.
        Util.Assert(cardInsts.Contains(cardInst) == (ci != null));
        cardInsts.Remove(cardInst);
        cardItems.Remove(ci);
        Util.Destroy(ci.gameObject);
    }

    public CardListItem FindCardWidget(CardInstance cardInst)
    {
        var ci = cardItems.Find((card) => ReferenceEquals(CardTools.GetCardFromListItem(card), cardInst));

        Util.Assert(cardInsts.Contains(cardInst) == (ci != null));
        return ci;
    }

    public bool Contains(CardInstance cardInst)
    {
        return cardInsts.Contains(cardInst);
    }
}
