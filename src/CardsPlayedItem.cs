/*
 * Builds rows for the list of played cards. CardsPlayedItemData is a CardListItemData with an
 * owner type. On SetItem the row instantiates a card widget from templateCard under cardHolder,
 * enables its input and tints colorOwner with the log line colour of the card's side. OnDestroy
 * releases the widget when the row itself is destroyed.
 */
using UnityEngine;

// List Item Data
public class CardsPlayedItemData : CardListItemData
{
    public CardsPlayedItemData(CardInstance cardInst, OwnerType ownerType) : base(cardInst, ownerType)
    {        
    }
}

// List Item itself
public class CardsPlayedItem : Gfx2DListItem
{
    public CardsPlayedWidget parentWidget;
    public CardListItem templateCard;
    public Gfx2DRect cardHolder;
    public Gfx2DMesh_Sprite colorOwner;

    CardListItem cardWidget;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        var cardlistItemData = data as CardsPlayedItemData;
        Util.Assert(cardlistItemData != null);

        // Each SetItem call instantiates a new widget and stores it in cardWidget.
        cardWidget = Object.Instantiate<CardListItem>(templateCard);
        cardWidget.SetItem(cardlistItemData);
        cardWidget.gameObject.transform.SetParent(cardHolder.gameObject.transform);
        cardWidget.gameObject.SetActive(true);                                      // need this for ingame card zoom
        // Sets the widget's zOffset one unit below the holder's.
        cardWidget.GetComponent<Gfx2DRect>().zOffset = cardHolder.zOffset - 1.0f;   // overwrite depth
        cardWidget.GetComponent<Gfx2DInputReceiverGeneric>().enabled = true;        // activate the input

        SideLogic side = CardGameLogic.Instance.GetSideLogic(cardlistItemData.cardInst.SideType);

        // The colour comes from the side that owns the card, not from the row's owner type.
        colorOwner.SetColor(side.logLineColor);

        cardHolder.RefreshLayout();
    }

    // desctruction
    void OnDestroy()
    {
        if (cardWidget != null)
        {
            Object.Destroy(cardWidget);
            cardWidget = null;
        }
    }        
}
