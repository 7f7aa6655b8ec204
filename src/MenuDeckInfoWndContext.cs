/*
 * Carries the deck, the editor's working card list and the rename event into the deck info window.
 */
using System.Collections.Generic;
using MelmeVio.Utils;

public class MenuDeckInfoWndContext : Gfx2DWindowContext
{
    public Deck        deckItem;
    public List<CardAsset> tempDeckCards;
    public StringEvent onDeckNameChanged;
}
