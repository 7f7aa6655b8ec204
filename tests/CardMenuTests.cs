/*
 * Drives the card collection, card details, upgrade, deck edit, shop and starter pack windows as a
 * player would, with taps, drags, typed text and back presses. Each test then checks what the
 * windows show and what changed in the client's inventory and currencies, the local Decks tables
 * and the JSON player held on the server side. Tests that need another player pass a setup
 * callback that edits that JSON player before the menus open. Unless a test overrides them, the
 * player starts with 500 gold and a ten-card first deck. Purchase flows close the shop and open a
 * new one, so the tests fetch the new window through Reopened and stop using the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// Card collection, details, upgrade, deck edit, shop and starter pack windows, reached by taps from
/// the saga menu over a player the server stand-in registered and the game's own loading (as GameApp runs it).
/// </summary>
[Collection("engine")]
public class CardMenuTests : MenuTest
{
    /// <summary>
    /// Currency ids, passed to SetServerCount under "currencies" and to Currency when a test reads
    /// a balance.
    /// </summary>
    const int Gold = 5, Diamonds = 8;

    /// <summary>
    /// Store payments are refused unless a test turns them on, and the shop test relies on that to
    /// see a store purchase left unpaid. Turning acceptance off before the base cleanup keeps a
    /// test that enabled it from passing accepted payments on to the next test in the engine
    /// collection.
    /// </summary>
    public override void Dispose() {
        GaltanoNativeIAP.IAPManager.TestAcceptPayments(false);
        base.Dispose();
    }

    /// <summary>
    /// The deck editor on the player's first deck, from the collection through the decks window.
    /// </summary>
    MenuDeckEditWndContent DeckEdit(Action<JsonObject> setup = null) {
        // The setup callback edits the server player before the collection opens. The first entry
        // of the decks list is the deck the tests then read as CardMetaManager's customDecks[0].
        Tap(Cards(setup).transform.Find("Decks"));
        Tap(Top<MenuDecksCollectionWndContent>().decksList.itemList[0]);
        return Top<MenuDeckEditWndContent>();
    }

    /// <summary>
    /// A drag from one item to another, as the input manager hands it to the list it starts on:
    /// down, the drag's start, a move, up.
    /// </summary>
    static void Drag(Gfx2DListCtrlLiteDrag list, Component from, Component to) {
        // All four events go to list, the list the drag starts on, even when the drag ends over
        // the other list. The other list is reached only through the end position. Before each
        // move, the old position is copied into lastPosition, so lastPosition always trails
        // position by one event.
        Vector2 start = Center(from), end = Center(to);
        Gfx2DInputManager.InputChannel channel = new Gfx2DInputManager.InputChannel { position = start, startPosition = start, lastPosition = start };
        list.OnReceiveInput(channel, start, Gfx2DInputTypeEnum.down);
        // The drag begins 10 units above the press, so position already differs from startPosition
        // when beginDrag arrives. The drag and up events both sit on the target's center.
        foreach (var (at, type) in new[] { (start + new Vector2(0, 10), Gfx2DInputTypeEnum.beginDrag), (end, Gfx2DInputTypeEnum.drag), (end, Gfx2DInputTypeEnum.up) }) {
            channel.lastPosition = channel.position;
            channel.position = at;
            list.OnReceiveInput(channel, at, type);
        }
        // One engine step runs after the up event, so the test reads the lists and any popup after
        // a frame has passed.
        EngineHost.Step();
    }

    /// <summary>
    /// The context the top window was opened with.
    /// </summary>
    static T Context<T>() where T : Gfx2DWindowContext {
        // Searches every context holder in the scene and returns the first one whose context is a
        // T, whichever window owns it. If there is none, Array.Find gives null and reading
        // .context throws, which fails the test.
        return (T)Array.Find(UnityEngine.Object.FindObjectsOfType<Gfx2DWindowContextHolder>(), h => h.context is T).context;
    }

    /// <summary>
    /// A tap on the filter button that matches.
    /// </summary>
    static void Press<T>(List<T> row, Predicate<T> match) where T : CardsFilterItemBase {
        // Find takes the first button in row order that matches. Pressing the same button a second
        // time takes its filter off, as the filters test does with mana 2.
        Tap(row.Find(match));
    }

    static string[] Names(CardsCollectionCommonPage page) {
        // Returns display names in the order the list holds its items. Every item's data must be
        // CardFullItemData, or the cast throws.
        return page.cardsListDraw.itemList.ConvertAll(i => ((CardFullItemData)i.data).cardAsset.displayName).ToArray();
    }

    /// <summary>
    /// The card a window shows, as its view draws it.
    /// </summary>
    static string ViewName(CardFullWithUIDetailsItem card) {
        return card.GetInstatiatedCardInfo.cardViewSelector.currentView.cardName.text;
    }

    /// <summary>
    /// The shop, from the saga menu's bottom bar.
    /// </summary>
    MenuShopWndContent ShopWindow() {
        Tap(SagaMenu().m_bottomContainer.transform.Find("MenuShop"));
        // The assert fails the test if the shop never becomes the current window.
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        return Top<MenuShopWndContent>();
    }

    /// <summary>
    /// The player's start on the server, seconds ago (the starter pack is on offer for three days from it).
    /// </summary>
    static void StartedAgo(JsonObject player, int seconds) {
        // The time is written in UTC as yyyy-MM-dd HH:mm:ss and taken from the wall clock at the
        // call. The time left on the offer therefore keeps shrinking while the test runs.
        player["startedAt"] = DateTime.UtcNow.AddSeconds(-seconds).ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// The shop window that replaced old once the shop reopened.
    /// </summary>
    MenuShopWndContent Reopened(MenuShopWndContent old) {
        // The wait ends only on a shop instance other than old. Callers must use the returned
        // window from then on, because lists read from the old one belong to a closed window.
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu" && Top<MenuShopWndContent>() != old));
        return Top<MenuShopWndContent>();
    }

    static string Column(Gfx2DListItem item) {
        // Turns a shop column into text. An active deals list gives "deals" and its item count,
        // for example "deals 2". Otherwise it gives the column slot's product name, or the first
        // row slot's product name if the column slot has no product.
        ShopListItem column = (ShopListItem)item;
        return column.dealsList.gameObject.activeSelf ? "deals " + column.dealsList.itemList.Count
            : column.columnSlot.product != null ? column.columnSlot.product.name : column.rowSlot1.product.name;
    }

    static string Shown(Gfx2DListItem row) {
        DeckEditCardItemData data = (DeckEditCardItemData)row.data;
        // Rows with no card instance give null. The tests filter those out, so only filled rows
        // are compared.
        return data.cardUIInst == null ? null : data.cardUIInst.asset.displayName + " x" + data.cardUIInst.NbOfCopies;
    }

    [Fact]
    public void DeckEditRenamesTheDeckAndSavesItToTheServerAndTheDatabase() {
        // A Veteran takes a Guard's place.
        MenuDeckEditWndContent edit = DeckEdit(p => SetServerCount(p, "cards", 106, 1));
        Deck deck = CardMetaManager.Instance.customDecks[0];
        Gfx2DListCtrlLiteDrag cards = edit.cardsCollectionPage.cardsListDraw;
        Gfx2DListCtrlDrag rows = edit.deckEditCardsList.listCtrl;
        // The deck starts at ten cards: 3 + 3 + 2 + 2.
        Assert.Equal(new[] { "Recruit x3", "Scout x3", "Strike x2", "Guard x2" }, rows.itemList.ConvertAll(Shown).FindAll(x => x != null));
        // Row 3 holds the two Guards, and dragging it onto the collection takes one copy out.
        // Collection item 4, the fifth card, is the Veteran; the setup gave the player one copy.
        Drag(rows, rows.itemList[3], cards);
        Drag(cards, cards.itemList[4], rows);
        Assert.Equal(new[] { "Recruit x3", "Scout x3", "Strike x2", "Guard x1", "Veteran x1" }, rows.itemList.ConvertAll(Shown).FindAll(x => x != null));

        // The deck info window renames it.
        Tap(edit.transform.Find("DeckInfo"));
        MenuDeckInfoWndContent info = Top<MenuDeckInfoWndContent>();
        // Still ten cards: one Guard went out and one Veteran came in.
        Assert.Equal("10", info.cardsCountText.text);
        Tap(info.transform.Find("Rename"));
        // The typed name has a space at each end, and the editor shows it trimmed.
        Assert.True(EngineHost.TypeOnKeyboard(" Renamed "));
        EngineHost.Step();
        Tap(info.transform.Find("Close"));
        Assert.Equal("Renamed", edit.deckName.text);

        Tap(edit.transform.Find("Done"));
        // Done on a changed deck saves it and returns to the collection.
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardCollectionMenu"));
        Assert.True(windows.IsWindowIdFirst("cardCollectionMenu"));
        SqliteDatabase db = new SqliteDatabase(Statistics.databaseFileName);
        DataTable row = db.ExecuteQuery("SELECT Name, DeckEditId FROM Decks WHERE Id = " + deck.id + ";");
        Assert.Equal("Renamed", (string)row.Rows[0]["Name"]);
        Assert.Equal(deck.id + 1, (int)row.Rows[0]["DeckEditId"]);
        DataTable links = db.ExecuteQuery("SELECT Id, CardId FROM DeckCardLink WHERE DeckId = " + deck.id + " ORDER BY Id;");
        // The card ids are sorted before comparing, so the check covers which cards are in the
        // deck and how many, not the order their rows were written.
        Assert.Equal(new[] { 101, 101, 101, 103, 103, 103, 104, 105, 105, 106 }, links.Rows.Select(r => (int)r["CardId"]).OrderBy(id => id));
        // Each of the deck's slots names its row.
        Assert.Equal(links.Rows.Select(r => (int)r["Id"]), deck.deckCards.Select(c => c.slotId));
        // The server copy is found by server_id, which is separate from the local deck.id. It must
        // list card 106, the Veteran, with a count of 1.
        JsonNode stored = ((JsonArray)ServerPlayer()["decks"]).First(d => (int)d["id"] == deck.server_id);
        Assert.Equal("Renamed", (string)stored["name"]);
        Assert.Equal(1, (int)((JsonArray)stored["cards"]).First(c => (int)c["id"] == 106)["count"]);
    }

    [Fact]
    public void DiscardKeepsTheOldNameAndLeavesTheEditorForTheDecks() {
        MenuDeckEditWndContent edit = DeckEdit();
        Deck deck = CardMetaManager.Instance.customDecks[0];
        string name = deck.deckName;
        Tap(edit.transform.Find("DeckInfo"));
        Tap(Top<MenuDeckInfoWndContent>().transform.Find("Rename"));
        // Unlike in the rename test, the keyboard result is not asserted here. After PressBack,
        // the editor already shows the typed name.
        EngineHost.TypeOnKeyboard("Other name");
        EngineHost.Step();
        PressBack();
        Assert.Equal("Other name", edit.deckName.text);

        // Back on a changed deck asks first. The popup's right button drops the change and returns
        // to the decks window.
        Tap(edit.transform.Find("Back"));
        Tap(Top<GenericPopup>().btnRight);
        Assert.Equal("decksCollectionMenu", windows.GetCurrentWindowId());
        Assert.True(windows.IsWindowIdFirst("decksCollectionMenu"));
        // Both the deck object and the decks list keep the name read before the edit.
        Assert.Equal(name, deck.deckName);
        Assert.Equal(name, ((MenuDeckItem)Top<MenuDecksCollectionWndContent>().decksList.itemList[0]).deckName.text);
    }

    [Fact]
    public void CollectionFiltersByManaTypeAndRarityAndFollowsTheBookmarks() {
        MenuCardCollectionWndContent collection = Cards();
        CardsCollectionCommon common = collection.cardsCollectionCommon;
        CardsCollectionCommonPage page = collection.cardsCollectionPage;
        ClassBookmarkList bookmarks = common.GetComponentInChildren<ClassBookmarkList>();
        Assert.Equal(new[] { "Recruit", "Scout", "Strike", "Guard" }, Names(page));
        Assert.Equal(ClassBookmarkType.AGENCY, bookmarks.currentFilter);
        // The player has no neutral card: its bookmark takes no tap.
        Tap(bookmarks.bookmarks.Find(b => b.type == ClassBookmarkType.NEUTRALS));
        Assert.Equal(ClassBookmarkType.AGENCY, bookmarks.currentFilter);

        Tap(common.filtersBtn);
        MenuCardsFiltersWndContent filters = Top<MenuCardsFiltersWndContent>();
        Press(filters.manaList.itemsList, b => b.manaValue == 2);
        Tap(filters.transform.Find("Done"));
        Assert.Equal(new[] { "Scout", "Strike" }, Names(page));
        Assert.True(common.filtersBtn.clearButton.gameObject.activeSelf);

        // The menu reopens on the filters applied; a second press on mana 2 takes it off.
        Tap(common.filtersBtn);
        filters = Top<MenuCardsFiltersWndContent>();
        // Index 1 of the mana row is the mana 2 button pressed earlier, and it is still selected.
        Assert.True(filters.manaList.itemsList[1].isSelected);
        // This second press takes mana 2 off. The type and rarity presses that follow leave only
        // Guard.
        Press(filters.manaList.itemsList, b => b.manaValue == 2);
        Press(filters.typeList.itemsList, b => b.typeValue == CardType.ALLY);
        Press(filters.rarityList.itemsList, b => b.rarityValue == Rarity.RARE);
        Tap(filters.transform.Find("Done"));
        Assert.Equal(new[] { "Guard" }, Names(page));

        // No card of the class passes: its bookmark turns unavailable.
        Tap(common.filtersBtn);
        Press(Top<MenuCardsFiltersWndContent>().typeList.itemsList, b => b.typeValue == CardType.ACTION);
        Tap(Top<MenuCardsFiltersWndContent>().transform.Find("Done"));
        Assert.Empty(Names(page));
        EngineHost.Step();
        Assert.False(bookmarks.bookmarks.Find(b => b.type == ClassBookmarkType.AGENCY).interactive);

        // The clear button drops every filter at once: all four cards come back and the button
        // hides.
        Tap(common.filtersBtn.clearButton);
        Assert.Equal(4, Names(page).Length);
        Assert.False(common.filtersBtn.clearButton.gameObject.activeSelf);
    }

    [Fact]
    public void DeckEditTakesOnlyOwnedCopiesUpToTheUpgradeMinimumAndSavesOnlyAFullDeck() {
        MenuDeckEditWndContent edit = DeckEdit();
        Gfx2DListCtrlLiteDrag cards = edit.cardsCollectionPage.cardsListDraw;
        Gfx2DListCtrlDrag rows = edit.deckEditCardsList.listCtrl;

        // A Guard dragged out of the deck: 9 cards, too few to save.
        Drag(rows, rows.itemList[3], cards);
        Assert.Equal("9", edit.cardsCountText.text);
        Tap(edit.transform.Find("Done"));
        // A deck under ten cards is refused with a popup. PressBack closes the popup and leaves
        // the editor open with nine cards.
        Assert.Equal("A deck needs 10 cards.", Context<GenericPopupContext>().popupText);
        PressBack();

        // All three Scouts owned are in the deck already.
        Drag(cards, cards.itemList[1], rows);
        Assert.Equal("The deck can take no more of this card.", Context<GenericPopupContext>().popupText);
        PressBack();

        // Collection item 3 is the Guard taken out earlier, and dragging it back restores ten
        // cards.
        Drag(cards, cards.itemList[3], rows);
        Assert.Equal("10", edit.cardsCountText.text);
        CardFullWithUIDetailsItem guard = cards.itemList[3].GetComponent<CardFullWithUIDetailsItem>();
        // Both owned Guards are in the deck, so the badge reads 2/2 and the item is greyed out.
        Assert.Equal("2/2 in Deck", guard.deckEditBadgeText.text);
        Assert.True(((CardsCollectionTemplateItemData)guard.data).isGrayedOut);
        // The same cards as before: Done leaves without saving.
        Tap(edit.transform.Find("Done"));
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
        Assert.True(windows.IsWindowIdFirst("cardCollectionMenu"));
    }

    [Fact]
    public void ATapInTheCollectionOpensTheCardDetailsWithItsUpgradeProgress() {
        MenuCardCollectionWndContent collection = Cards();
        Gfx2DListCtrlLiteDrag cards = collection.cardsCollectionPage.cardsListDraw;
        // Item 3 opens the Guard's details. Back returns to the collection before item 0, the
        // Recruit, is tapped.
        Tap(cards.itemList[3]);
        Assert.Equal("Guard", ViewName(Top<MenuCardDetailsWndContent>().cardHolder.GetComponentInChildren<CardFullWithUIDetailsItem>()));
        PressBack();
        Tap(cards.itemList[0]);

        Assert.Equal("cardDetailsMenu", windows.GetCurrentWindowId());
        MenuCardDetailsWndContent details = Top<MenuCardDetailsWndContent>();
        CardFullWithUIDetailsItem card = details.cardHolder.GetComponentInChildren<CardFullWithUIDetailsItem>();
        Assert.Equal("Recruit", ViewName(card));
        Assert.False(details.cardUnlockTipObj.activeSelf);
        // The player owns three Recruits, the three that the next test upgrades, and the copies
        // text reads 3/2 with the ready mark shown.
        Assert.Equal("3/2", card.upgradeBarsComp.copiesText.text);
        Assert.True(card.upgradeBarsComp.upgradeReadyMark.activeSelf);
        Tap(details.transform.Find("Close"));
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void CardUpgradeTradesTheCopiesAndGoldForTheNextLevelInInventoryAndDecks() {
        Gfx2DListCtrlLiteDrag cards = Cards().cardsCollectionPage.cardsListDraw;
        Tap(cards.itemList[0]);
        Tap(Top<MenuCardDetailsWndContent>().transform.Find("Upgrade"));
        MenuCardUpgradeWndContent upgrade = Top<MenuCardUpgradeWndContent>();
        Assert.Equal("Level 1", upgrade.normalCardLevelTxt.text);
        Assert.Equal("Level 2", upgrade.upgradedCardLevelTxt.text);
        // The upgrade costs 50 gold, against the 500 the player holds.
        Assert.Equal("50", upgrade.upgradeCostUI[0].costText.text);
        Assert.Equal("500", upgrade.coinsText.text);

        Tap(upgrade.transform.Find("Upgrade"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardDetailsMenu"));
        Inventory inventory = User.Instance.GetInventory;
        // All three Recruits, card 101, became three level-2 copies, card 102. Gold drops from 500
        // to 450 (500 − 50).
        Assert.Equal(0, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(101)));
        Assert.Equal(3, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(102)));
        Assert.Equal(450, Currency(Gold));
        // The deck's three Recruit slots now hold card 102 as well.
        Assert.Equal(3, CardMetaManager.Instance.customDecks[0].deckCards.FindAll(c => c.card.id == 102).Count);

        // The new details close onto the collection, which lists the upgraded card.
        Tap(Top<MenuCardDetailsWndContent>().transform.Find("Close"));
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
        Assert.Equal(102, ((CardFullItemData)cards.itemList[0].data).cardAsset.id);
    }

    [Fact]
    public void CardUpgradeNeedsTheGoldFirstAndThenTheCopiesElseItSendsThePlayerToTheShop() {
        // Short of both: one Recruit and 40 gold.
        MenuCardCollectionWndContent collection = Cards(p => { SetServerCount(p, "cards", 101, 1); SetServerCount(p, "currencies", Gold, 40); });
        Tap(collection.cardsCollectionPage.cardsListDraw.itemList[0]);
        Tap(Top<MenuCardDetailsWndContent>().transform.Find("Upgrade"));
        // The player has 40 gold against a cost of 50. Gold is checked first, so the shop prompt
        // names gold even though a single Recruit is also too few copies.
        Tap(Top<MenuCardUpgradeWndContent>().transform.Find("Upgrade"));
        Assert.Equal("goToShopMenu", windows.GetCurrentWindowId());
        Assert.Equal("Not enough gold for this upgrade.", Top<MenuGoToShopWndContent>().messageText.text);
        PressBack();
        // Back returns to the upgrade window, and neither the Recruit nor the gold was spent.
        Assert.Equal("cardUpgradeMenu", windows.GetCurrentWindowId());
        Assert.Equal(1, User.Instance.GetInventory.GetCardCnt(CardManager.Instance.FindAvailableCard(101)));
        Assert.Equal(40, Currency(Gold));
    }

    [Fact]
    public void ShopShowsTheOffersAStorePurchaseStaysUnpaidAndABundleIsPaidWithCurrency() {
        MenuShopWndContent shop = ShopWindow();
        // Column 2 holds the Gold pack in its first row slot and a bundle in its second.
        Assert.Equal(new[] { "deals 2", "Basic box", "Gold pack", "Starter pack" }, shop.shopList.itemList.ConvertAll(Column));

        Tap(((ShopListItem)shop.shopList.itemList[2]).rowSlot1.buyButton);
        // Payments are refused, so the store request is recorded but nothing is paid. No
        // connecting feedback is left on screen and gold stays at 500.
        EngineHost.Step(2);
        Assert.Equal(new[] { "com.example.gold_pack" }, GaltanoNativeIAP.IAPManager.Instance.purchaseRequests);
        Assert.False(UIManager.Instance.IsConnectingFeedbackOnScreen());
        Assert.Equal(500, Currency(Gold));

        // A bundle is bought with its currency price in its popup, which then reopens the shop.
        ShopListItem.ProductSlot chest = ((ShopListItem)shop.shopList.itemList[2]).rowSlot2;
        Assert.Equal("5", chest.cost.costText.text);
        Tap(chest.buyButton);
        Tap(Top<MenuShopBuyBundleWndContent>().transform.Find("Buy"));
        shop = Reopened(shop);
        // The bundle added 300 gold, taking it from 500 to 800.
        Assert.Equal(800, Currency(Gold));
        Assert.Equal(5, Currency(Diamonds));

        // A box is bought with currency in its details popup.
        Tap(((ShopListItem)shop.shopList.itemList[1]).columnSlot.buyButton);
        Assert.Equal("gachaDetailsPopup", windows.GetCurrentWindowId());
        Assert.Equal("Basic box", Context<MenuGachaDetailsWndContext>().gachaBoxShop.name);
    }

    [Fact]
    public void APaidStorePurchaseGivesItsRewardsOnceAndReopensTheShop() {
        GaltanoNativeIAP.IAPManager.TestAcceptPayments(true);
        GaltanoNativeIAP.IAPManager.TestSetPrice("com.example.gold_pack", "0.99", "$");
        MenuShopWndContent shop = ShopWindow();
        ShopListItem gold = (ShopListItem)shop.shopList.itemList[2];
        // The price text is the currency symbol followed by the amount set for the product.
        Assert.Equal("$0.99", gold.rowSlot1.priceText.text);
        Tap(gold.rowSlot1.buyButton);
        Reopened(shop);
        // There is exactly one store request, and gold is 1000 above the starting 500, so the
        // reward was given once.
        Assert.Single(GaltanoNativeIAP.IAPManager.Instance.purchaseRequests);
        Assert.Equal(1500, Currency(Gold));
    }

    [Fact]
    public void DailyDealsAreClaimedFreeOrPaidAndShowClaimedInTheReopenedShop() {
        MenuShopWndContent shop = ShopWindow();
        Inventory inventory = User.Instance.GetInventory;
        Gfx2DListCtrlLite deals = ((ShopListItem)shop.shopList.itemList[0]).dealsList;
        ItemDailyDeal free = (ItemDailyDeal)deals.itemList[0];
        Assert.Equal("Free gold", free.productUI.title.text);
        Tap(free);
        shop = Reopened(shop);
        // The free deal added 200 gold to the starting 500.
        Assert.Equal(700, Currency(Gold));
        // The old deals list belongs to the closed shop, so the list is read again from the new
        // shop.
        deals = ((ShopListItem)shop.shopList.itemList[0]).dealsList;
        Assert.True(((ItemDailyDealData)deals.itemList[0].data).item.claimed);

        // A card deal is confirmed in its details popup and paid with diamonds.
        ItemDailyDeal veteran = (ItemDailyDeal)deals.itemList[1];
        Tap(veteran);
        Assert.Equal("dailyDealsConfirmPopup", windows.GetCurrentWindowId());
        Assert.Equal("Veteran", Top<MenuDailyDealsDetailsWndContent>().title.text);
        Tap(Top<MenuDailyDealsDetailsWndContent>().transform.Find("Collect"));
        Reopened(shop);
        // The default player's collection lists no Veteran, so this count is the one copy
        // collected from the deal.
        Assert.Equal(1, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(106)));
        Assert.Equal(5, Currency(Diamonds));
    }

    [Fact]
    public void StarterPackShowsItsOfferAndIsBoughtOnlyThroughTheStore() {
        // An hour of its three days left; shown once on the saga menu, then the side bar's icon offers it.
        MenuSagaBattlesWndContent saga = SagaMenu(p => StartedAgo(p, 259200 - 3600));
        // Three days are 259200 seconds. Starting 259200 − 3600 seconds ago leaves 3600 seconds,
        // so when the timer is read it shows just under an hour: 00h59m.
        Transform icon = saga.m_sideContainer.transform.Find("StarterPack");
        Tap(icon);
        MenuStarterPackWndContent pack = Top<MenuStarterPackWndContent>();
        EngineHost.Step();
        Assert.Equal("Starter pack", pack.packName.text);
        Assert.StartsWith("00h59m", pack.timer.text);
        Assert.Equal("3 CARDS", pack.noOfCards.text);
        Tap(pack.transform.Find("Close"));
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());

        Tap(icon);
        Tap(Top<MenuStarterPackWndContent>().transform.Find("Buy"));
        // Payments are still refused here. The buy ends on a generic popup with gold unchanged,
        // and the popup's right button returns to the saga menu.
        EngineHost.Step(2);
        Assert.Equal("genericPopup", windows.GetCurrentWindowId());
        Assert.Equal(500, Currency(Gold));
        Tap(Top<GenericPopup>().btnRight);
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());

        GaltanoNativeIAP.IAPManager.TestAcceptPayments(true);
        GaltanoNativeIAP.IAPManager.TestSetPrice("com.example.starter_pack", "4.99", "$");
        Tap(icon);
        Tap(Top<MenuStarterPackWndContent>().transform.Find("Buy"));
        // With payment accepted, the buy goes straight to opening the box. Gold rises by 500 (500
        // to 1000), the side icon setting is cleared, and box 1 is in the context.
        Assert.Equal("openBoxMenu", windows.GetCurrentWindowId());
        Assert.Equal(1000, Currency(Gold));
        Assert.False(LocalSettings.ShowStarterPackIcon);
        Assert.Equal(1, Context<OpenBoxWndContext>().productBoxId);

        // The box opened by taps; four days after the player's start the shop no longer offers the pack.
        Transform tapArea = Top<OpenBoxWndContent>().transform.Find("TapArea");
        // On each pass, taps the box's tap area while the box window is current. The loop ends
        // when the saga menu returns, and the assert fails if that doesn't happen within the 3000
        // limit.
        Assert.True(EngineHost.RunUntil(() => {
            if (windows.GetCurrentWindowId() == "openBoxMenu") Tap(tapArea);
            return windows.GetCurrentWindowId() == "sagaBattlesMenu";
        }, 3000));
        // Four days, 345600 seconds, is past the three-day offer, so the reopened shop has no
        // Starter pack column.
        StartedAgo(ServerPlayer(), 4 * 86400);
        Tap(Top<MenuSagaBattlesWndContent>().m_bottomContainer.transform.Find("MenuShop"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        Assert.Equal(new[] { "deals 2", "Basic box", "Gold pack" }, Top<MenuShopWndContent>().shopList.itemList.ConvertAll(Column));
    }

    [Fact]
    public void TheSagaMenuOffersTheStarterPackOnceThenTheSideBarIconOffersItUntilItsTimeRunsOut() {
        // With the intro movie and the announcements marked as seen, the starter pack offer is the
        // first window after launch.
        LaunchSagaPlayer(player => { LocalSettings.SagaIntroMovieShown = true; LocalSettings.AnnouncementsSeen = ";1"; });
        Assert.True(Run(() => windows.GetCurrentWindowId() == "starterPackMenu"));
        Assert.Equal("Starter pack", Top<MenuStarterPackWndContent>().packName.text);
        MenuSagaBattlesWndContent saga = GameObject.Find("sagaBattlesMenu").GetComponent<MenuSagaBattlesWndContent>();
        Assert.True(saga.m_sideContainer.starterPackIcon.activeSelf);

        // Shown once: from then on the icon offers it.
        PressBack();
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Tap(saga.m_sideContainer.starterPackIcon.transform);
        Assert.Equal("starterPackMenu", windows.GetCurrentWindowId());

        // Eight seconds of its three days left when the saga menu, reopened, fetches the shop: the
        // offer shown closes once they run out, and the icon hides.
        StartedAgo(ServerPlayer(), 259200 - 8);
        PressBack();
        Tap(saga.m_bottomContainer.transform.Find("MenuCards"));
        Tap(Top<MenuCardCollectionWndContent>().m_bottomContainer.transform.Find("MenuPlay"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "sagaBattlesMenu"));
        // The reopened saga menu is a new window, so the reference is taken again.
        saga = Top<MenuSagaBattlesWndContent>();
        Tap(saga.m_sideContainer.starterPackIcon.transform);
        Assert.Equal("starterPackMenu", windows.GetCurrentWindowId());
        // The start time was written from the wall clock, so the 10 ms sleeps let real time run
        // down the last eight seconds. The loop waits, up to its 2000 limit, for the offer to
        // close by itself.
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(10); return windows.GetCurrentWindowId() == "sagaBattlesMenu"; }, 2000));
        Assert.False(saga.m_sideContainer.starterPackIcon.activeSelf);
    }
}
