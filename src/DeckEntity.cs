/*
 * Wraps an ICardDeck and keeps the on-screen deck widgets in step with it. Each call that changes
 * the deck goes to the wrapped data and then runs Refresh, while read-only calls pass straight
 * through. Refresh does nothing until SetWidgets attaches a deck widget. The widget shows the
 * class deck sprite of the side's first character and, if enabled, a card count label.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckEntity : Entity, ICardDeck
{
    Gfx2DRect deckWidget;
    Gfx2DMesh_Text deckSizeWidget;
    Gfx2DRect deckSizeWidgetHolder;
    bool showCardsInDeck;
    protected ICardDeck deckData;

    public DeckEntity(SideLogic sideLogic, ICardDeck deckData_)
        : base(sideLogic)
    {
        // A deck data object is required, since every call is forwarded to it.
        Util.Assert(deckData_ != null);
        deckData = deckData_;
    }

    public void SetWidgets(Gfx2DRect deckWidget_, Gfx2DMesh_Text deckSizeWidget_, Gfx2DRect deckSizeWidgetHolder_, bool showCardsInDeck_)
    {
        deckWidget = deckWidget_;
        deckSizeWidget = deckSizeWidget_;
        deckSizeWidgetHolder = deckSizeWidgetHolder_;
        showCardsInDeck = showCardsInDeck_;
        Refresh();
    }

    public override void Refresh()
    {
        if (deckWidget != null)
        {
            var numCards = deckData.CurrentCount();

            // With zero cards the whole deck widget is hidden. Otherwise it is shown and its
            // sprite and count are updated.
            if (numCards > 0)
            {
                deckWidget.gameObject.SetActive(true);

                CardInstance topCard = deckData.Top();

                if (deckSizeWidgetHolder != null && deckSizeWidget != null)
                {
                    // A holder that is inactive has its FadeAlphaInChildren alpha reset, if it has
                    // that component, before it is switched on below.
                    if (!deckSizeWidgetHolder.isActiveAndEnabled) // a hack
                    {
                        var fade = deckSizeWidgetHolder.GetComponent<FadeAlphaInChildren>();
                        if (fade != null)
                        {
                            fade.ResetAlpha();
                        }
                    }

                    deckSizeWidgetHolder.gameObject.SetActive(showCardsInDeck);
                    deckSizeWidget.gameObject.SetActive(showCardsInDeck);
                    // The count text is written only when the label is visible in the hierarchy.
                    // With showCardsInDeck false, the label keeps its old text.
                    if (deckSizeWidget.gameObject.activeInHierarchy)
                    {
                        deckSizeWidget.SetText(numCards.ToString());
                    }
                }

                // The sprite comes from the card class of the side's first character, so the side
                // needs at least one character whenever the deck holds cards.
                CardClass cardClass = sideLogic.characters[0].asset.cardClass;
                deckWidget.GetComponent<Gfx2DMesh_Sprite>().SetSprite(CardViewManager.Instance.cardInfoAsset.GetClassDeck(cardClass));
                deckWidget.RefreshLayout();
            }
            else
            {
                deckWidget.gameObject.SetActive(false);
            }
        }
    }

    // ICardDeck impl

    public CardInstance Top()
    {
        return deckData.Top();
    }

    public CardInstance PopTop()
    {
        // Refresh runs after the data change so visibility and count match the new size. For
        // example, popping the last card hides the widget.
        CardInstance card = deckData.PopTop();
        Refresh();
        return card;
    }

    public void Add(CardInstance card)
    {
        deckData.Add(card);
        Refresh();
    }

    public void AddRandom(CardInstance card)
    {
        deckData.AddRandom(card);
        Refresh();
    }

    public bool HasCardsToDraw()
    {
        return deckData.HasCardsToDraw();
    }

    public int TotalCount()
    {
        return deckData.TotalCount();
    }

    public int CurrentCount()
    {
        return deckData.CurrentCount();
    }

    public int MaxCount()
    {
        return deckData.MaxCount();
    }

    public void Shuffle()
    {
        deckData.Shuffle();
        Refresh();
    }

    public CardInstance GetElementById(int id)
    {
        return deckData.GetElementById(id);
    }

    public void Remove(CardInstance card)
    {
        deckData.Remove(card);
        Refresh();
    }

    public CardInstance TakeRandom()
    {
        CardInstance chosen = deckData.TakeRandom();
        Refresh();
        return chosen;
    }

    // public stuff

    public ICardDeck Deck
    {
        // Returns the wrapped data itself. Changes made through it skip Refresh, so the widget is
        // not updated.
        get { return deckData; }
    }

    public override bool HasWidget()
    {
        return deckWidget != null;
    }

    public Gfx2DRect Widget
    {
        get { return deckWidget; }
    }
}
