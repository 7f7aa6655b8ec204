using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// Card collection, details, upgrade, deck edit and shop windows, opened through WindowManager over
/// a player the server stand-in registered and the game's own loading (as GameApp runs it).
/// </summary>
[Collection("engine")]
public class CardMenuTests : MenuTest
{
    const int Gold = 5, Diamonds = 8;

    /// <summary>
    /// The program up to its first menu; the starter deck's ten cards make a full deck.
    /// </summary>
    new void Boot() {
        base.Boot();
        SystemSettings.Instance.maxCardsInDeck = 10;
    }

    public override void Dispose() {
        GaltanoNativeIAP.IAPManager.TestAcceptPayments(false);
        base.Dispose();
    }

    MenuDeckEditWndContent OpenDeckEdit(Deck deck) {
        windows.OpenWindow("deckEditMenu", true, new MenuDeckEditWndContext { deckItem = deck });
        return Top<MenuDeckEditWndContent>();
    }

    /// <summary>
    /// The context the top window was opened with.
    /// </summary>
    static T Context<T>() where T : Gfx2DWindowContext {
        return (T)Array.Find(UnityEngine.Object.FindObjectsOfType<Gfx2DWindowContextHolder>(), h => h.context is T).context;
    }

    /// <summary>
    /// A press on the filter button that matches.
    /// </summary>
    static void Press<T>(List<T> row, Predicate<T> match) where T : CardsFilterItemBase {
        row.Find(match).onClick.Invoke();
    }

    static string[] Cards(CardsCollectionCommonPage page) {
        return page.cardsListDraw.itemList.ConvertAll(i => ((CardFullItemData)i.data).cardAsset.displayName).ToArray();
    }

    /// <summary>
    /// The card a window shows, as its view draws it.
    /// </summary>
    static string ViewName(CardFullWithUIDetailsItem card) {
        return card.GetInstatiatedCardInfo.cardViewSelector.currentView.cardName.text;
    }

    MenuShopWndContent ShopWindow() {
        windows.OpenShopMenuAsync();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        return Top<MenuShopWndContent>();
    }

    /// <summary>
    /// The shop window that replaced old once the shop reopened.
    /// </summary>
    MenuShopWndContent Reopened(MenuShopWndContent old) {
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu" && Top<MenuShopWndContent>() != old));
        return Top<MenuShopWndContent>();
    }

    static string Column(Gfx2DListItem item) {
        ShopListItem column = (ShopListItem)item;
        return column.dealsList.gameObject.activeSelf ? "deals " + column.dealsList.itemList.Count
            : column.columnSlot.product != null ? column.columnSlot.product.name : column.rowSlot1.product.name;
    }

    static string Shown(Gfx2DListItem row) {
        DeckEditCardItemData data = (DeckEditCardItemData)row.data;
        return data.cardUIInst == null ? null : data.cardUIInst.asset.displayName + " x" + data.cardUIInst.NbOfCopies;
    }

    [Fact]
    public void DeckEditRenamesTheDeckAndSavesItToTheServerAndTheDatabase() {
        Boot();
        Deck deck = CardMetaManager.Instance.customDecks[0];
        MenuDeckEditWndContent edit = OpenDeckEdit(deck);
        Assert.Equal(new[] { "Recruit x3", "Scout x3", "Strike x2", "Guard x2" },
            edit.deckEditCardsList.listCtrl.itemList.ConvertAll(Shown).FindAll(x => x != null));
        Assert.Equal("10", edit.cardsCountText.text);

        // The deck info window renames it.
        edit.OnDeckInfoIconPressed();
        MenuDeckInfoWndContent info = Top<MenuDeckInfoWndContent>();
        Assert.Equal("10", info.cardsCountText.text);
        info.OnRenameBtnPressed();
        info.nameField.OnKeyboardDone(" Renamed ");
        windows.CloseWindow(true);
        Assert.Equal("Renamed", edit.deckName.text);

        edit.OnDoneBtnPressed();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardCollectionMenu"));
        DataTable row = new SqliteDatabase(Statistics.databaseFileName).ExecuteQuery("SELECT DeckEditId FROM Decks WHERE Id = " + deck.id + ";");
        Assert.Equal(deck.id + 1, (int)row.Rows[0]["DeckEditId"]);
        bool synced = false;
        CardMetaManager.Instance.SyncUserDecks(() => synced = true);
        Assert.True(Run(() => synced));
        Assert.Equal("Renamed", User.Instance.GetInventory.decks_inventory.Data[deck.server_id].name);
    }

    [Fact]
    public void CollectionFiltersByManaTypeAndRarityAndFollowsTheBookmarks() {
        Boot();
        MenuDeckEditWndContent edit = OpenDeckEdit(CardMetaManager.Instance.customDecks[0]);
        CardsCollectionCommonPage page = edit.cardsCollectionPage;
        ClassBookmarkList bookmarks = edit.cardsCollectionCommon.GetComponentInChildren<ClassBookmarkList>();
        Assert.Equal(new[] { "Recruit", "Scout", "Strike", "Guard" }, Cards(page));
        Assert.Equal(ClassBookmarkType.AGENCY, bookmarks.currentFilter);
        Assert.False(bookmarks.bookmarks.Find(b => b.type == ClassBookmarkType.NEUTRALS).interactive);

        edit.cardsCollectionCommon.OnCardsFiltersBtnPressed();
        MenuCardsFiltersWndContent filters = Top<MenuCardsFiltersWndContent>();
        Press(filters.manaList.itemsList, b => b.manaValue == 2);
        filters.OnDoneBtnPressed();
        Assert.Equal(new[] { "Scout", "Strike" }, Cards(page));
        Assert.True(edit.cardsCollectionCommon.filtersBtn.clearButton.gameObject.activeSelf);

        // The menu reopens on the filters applied; a second press on mana 2 takes it off.
        edit.cardsCollectionCommon.OnCardsFiltersBtnPressed();
        filters = Top<MenuCardsFiltersWndContent>();
        Assert.True(filters.manaList.itemsList[1].isSelected);
        Press(filters.manaList.itemsList, b => b.manaValue == 2);
        Press(filters.typeList.itemsList, b => b.typeValue == CardType.ALLY);
        Press(filters.rarityList.itemsList, b => b.rarityValue == Rarity.RARE);
        filters.OnDoneBtnPressed();
        Assert.Equal(new[] { "Guard" }, Cards(page));

        // No card of the class passes: its bookmark turns unavailable on the next frame.
        edit.cardsCollectionCommon.OnCardsFiltersChosen(1, CardType.ACTION, Rarity.NONE);
        Assert.Empty(Cards(page));
        EngineHost.Step();
        Assert.False(bookmarks.bookmarks.Find(b => b.type == ClassBookmarkType.AGENCY).interactive);

        edit.cardsCollectionCommon.filtersBtn.clearButton.onClick.Invoke();
        Assert.Equal(4, Cards(page).Length);
        Assert.False(edit.cardsCollectionCommon.filtersBtn.clearButton.gameObject.activeSelf);
    }

    [Fact]
    public void DeckEditTakesOnlyOwnedCopiesUpToTheUpgradeMinimumAndSavesOnlyAFullDeck() {
        Boot();
        MenuDeckEditWndContent edit = OpenDeckEdit(CardMetaManager.Instance.customDecks[0]);
        Gfx2DListCtrlLiteDrag cards = edit.cardsCollectionPage.cardsListDraw;
        Gfx2DListCtrlDrag rows = edit.deckEditCardsList.listCtrl;

        // A Guard dragged out of the deck: 9 cards, too few to save.
        rows.FakeStartDragItem(3);
        edit.RemoveCardFromDeck();
        rows.FakeEndDragItem();
        Assert.Equal("9", edit.cardsCountText.text);
        edit.OnDoneBtnPressed();
        Assert.Equal("A deck needs 10 cards.", Context<GenericPopupContext>().popupText);
        windows.CloseWindow(true);

        // All three Scouts owned are in the deck already.
        cards.FakeStartDragItem(1);
        edit.AddCardInDeck();
        Assert.Equal("The deck can take no more of this card.", Context<GenericPopupContext>().popupText);
        windows.CloseWindow(true);

        cards.FakeStartDragItem(3);
        edit.AddCardInDeck();
        Assert.Equal("10", edit.cardsCountText.text);
        CardFullWithUIDetailsItem guard = cards.itemList[3].GetComponent<CardFullWithUIDetailsItem>();
        Assert.Equal("2/2 in Deck", guard.deckEditBadgeText.text);
        Assert.True(((CardsCollectionTemplateItemData)guard.data).isGrayedOut);
        // The same cards as before: Done leaves without saving.
        edit.OnDoneBtnPressed();
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void ATapInTheCollectionOpensTheCardDetailsWithItsUpgradeProgress() {
        Boot();
        MenuDeckEditWndContent edit = OpenDeckEdit(CardMetaManager.Instance.customDecks[0]);
        Gfx2DListCtrlLiteDrag cards = edit.cardsCollectionPage.cardsListDraw;
        // A click on the first card: the list selects it, the card and the list report the tap.
        cards.SelectItem(0, true);
        cards.itemList[0].OnTap();
        cards.onTap.Invoke();

        Assert.Equal("cardDetailsMenu", windows.GetCurrentWindowId());
        MenuCardDetailsWndContent details = Top<MenuCardDetailsWndContent>();
        CardFullWithUIDetailsItem card = details.cardHolder.GetComponentInChildren<CardFullWithUIDetailsItem>();
        Assert.Equal("Recruit", ViewName(card));
        Assert.False(details.cardUnlockTipObj.activeSelf);
        Assert.Equal("3/2", card.upgradeBarsComp.copiesText.text);
        Assert.True(card.upgradeBarsComp.upgradeReadyMark.activeSelf);
        details.OnKeyBackPressed();
        Assert.Equal("deckEditMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void CardUpgradeTradesTheCopiesAndGoldForTheNextLevelInInventoryAndDecks() {
        Boot();
        CardAsset recruit = CardManager.Instance.FindAvailableCard(101);
        UnityEventWithCardAsset done = new UnityEventWithCardAsset();
        CardAsset upgraded = null;
        done.AddListener(c => upgraded = c);
        windows.OpenWindow("cardUpgradeMenu", false, new MenuCardUpgradeWndContext { card = new UICardInstance { asset = recruit }, onUpgradeComplete = done });
        MenuCardUpgradeWndContent upgrade = Top<MenuCardUpgradeWndContent>();
        Assert.Equal("Level 2", upgrade.normalCardLevelTxt.text);
        Assert.Equal("Level 3", upgrade.upgradedCardLevelTxt.text);
        Assert.Equal("50", upgrade.upgradeCostUI[0].costText.text);
        Assert.Equal("500", upgrade.coinsText.text);

        upgrade.OnUpgradeBtnPressed();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardDetailsMenu"));
        Inventory inventory = User.Instance.GetInventory;
        Assert.Equal(0, inventory.GetCardCnt(recruit));
        Assert.Equal(3, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(102)));
        Assert.Equal(450, Currency(Gold));
        Assert.Equal(3, CardMetaManager.Instance.customDecks[0].deckCards.FindAll(c => c.card.id == 102).Count);
        Assert.Equal(102, upgraded.id);
        Assert.Equal("Recruit", ViewName(Top<MenuCardDetailsWndContent>().cardHolder.GetComponentInChildren<CardFullWithUIDetailsItem>()));
    }

    [Fact]
    public void CardUpgradeNeedsTheGoldFirstAndThenTheCopiesElseItSendsThePlayerToTheShop() {
        Boot();
        MenuCardUpgradeWndContent template = Template<MenuCardUpgradeWndContent>("cardUpgradeMenu");
        template.noGoldLocalizedText = "NO_GOLD";
        template.noCopiesLocalizedText = "NO_COPIES";
        Inventory inventory = User.Instance.GetInventory;
        CardAsset recruit = CardManager.Instance.FindAvailableCard(101);
        inventory.card_inventory.RemoveEntityOfId(101, 2);
        inventory.currency_inventory.RemoveEntityOfId(Gold, 460);
        foreach (string expected in new[] { "NO_GOLD", "NO_COPIES" }) {
            windows.OpenWindow("cardUpgradeMenu", false, new MenuCardUpgradeWndContext { card = new UICardInstance { asset = recruit } });
            MenuCardUpgradeWndContent upgrade = Top<MenuCardUpgradeWndContent>();
            upgrade.OnUpgradeBtnPressed();
            Assert.Equal("goToShopMenu", windows.GetCurrentWindowId());
            Assert.Equal(expected, Context<MenuGoToShopContext>().message);
            windows.CloseAllWindows();
            inventory.currency_inventory.AddEntity(Gold, 50);
        }
        Assert.Equal(1, inventory.GetCardCnt(recruit));
    }

    [Fact]
    public void ShopShowsTheOffersAStorePurchaseStaysUnpaidAndABundleIsPaidWithCurrency() {
        Boot();
        MenuShopWndContent shop = ShopWindow();
        Assert.Equal(new[] { "deals 2", "Basic box", "Gold pack", "Starter pack" }, shop.shopList.itemList.ConvertAll(Column));

        Tap(((ShopListItem)shop.shopList.itemList[2]).rowSlot1.buyButton);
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
        Assert.Equal(800, Currency(Gold));
        Assert.Equal(5, Currency(Diamonds));

        // A box is bought with currency in its details popup.
        Tap(((ShopListItem)shop.shopList.itemList[1]).columnSlot.buyButton);
        Assert.Equal("gachaDetailsPopup", windows.GetCurrentWindowId());
        Assert.Equal("Basic box", Context<MenuGachaDetailsWndContext>().gachaBoxShop.name);
    }

    [Fact]
    public void APaidStorePurchaseGivesItsRewardsOnceAndReopensTheShop() {
        Boot();
        GaltanoNativeIAP.IAPManager.TestAcceptPayments(true);
        GaltanoNativeIAP.IAPManager.TestSetPrice("com.example.gold_pack", "0.99", "$");
        MenuShopWndContent shop = ShopWindow();
        ShopListItem gold = (ShopListItem)shop.shopList.itemList[2];
        Assert.Equal("$0.99", gold.rowSlot1.priceText.text);
        Tap(gold.rowSlot1.buyButton);
        Reopened(shop);
        Assert.Single(GaltanoNativeIAP.IAPManager.Instance.purchaseRequests);
        Assert.Equal(1500, Currency(Gold));
    }

    [Fact]
    public void DailyDealsAreClaimedFreeOrPaidAndShowClaimedInTheReopenedShop() {
        Boot();
        Inventory inventory = User.Instance.GetInventory;
        MenuShopWndContent shop = ShopWindow();
        Gfx2DListCtrlLite deals = ((ShopListItem)shop.shopList.itemList[0]).dealsList;
        ItemDailyDeal free = (ItemDailyDeal)deals.itemList[0];
        Assert.Equal("Free gold", free.productUI.title.text);
        Tap(free);
        shop = Reopened(shop);
        Assert.Equal(700, Currency(Gold));
        deals = ((ShopListItem)shop.shopList.itemList[0]).dealsList;
        Assert.True(((ItemDailyDealData)deals.itemList[0].data).item.claimed);

        // A card deal is confirmed in its details popup and paid with diamonds.
        ItemDailyDeal veteran = (ItemDailyDeal)deals.itemList[1];
        Tap(veteran);
        Assert.Equal("dailyDealsConfirmPopup", windows.GetCurrentWindowId());
        Assert.Equal("Veteran", Top<MenuDailyDealsDetailsWndContent>().title.text);
        Tap(Top<MenuDailyDealsDetailsWndContent>().transform.Find("Collect"));
        Reopened(shop);
        Assert.Equal(1, inventory.GetCardCnt(CardManager.Instance.FindAvailableCard(106)));
        Assert.Equal(5, Currency(Diamonds));
    }

    [Fact]
    public void StarterPackShowsItsOfferAndIsBoughtOnlyThroughTheStore() {
        Boot();
        ShopWindow();
        ShopServer offer = User.Instance.GetShopInventory.AsCollection().collection_dict[3];
        offer.remaining = 3600;
        windows.OpenWindow("starterPackMenu", false, new MenuStarterPackWndContext { starterPackBoxShop = offer });
        MenuStarterPackWndContent pack = Top<MenuStarterPackWndContent>();
        EngineHost.Step();
        Assert.Equal("Starter pack", pack.packName.text);
        Assert.StartsWith("00h59m", pack.timer.text);
        Assert.Equal("3 CARDS", pack.noOfCards.text);
        Tap(pack.transform.Find("Close"));
        Assert.Equal("shopMenu", windows.GetCurrentWindowId());
        windows.OpenWindow("starterPackMenu", false, new MenuStarterPackWndContext { starterPackBoxShop = offer });
        pack = Top<MenuStarterPackWndContent>();

        Tap(pack.transform.Find("Buy"));
        EngineHost.Step(2);
        Assert.Equal("genericPopup", windows.GetCurrentWindowId());
        Assert.Equal(500, Currency(Gold));
        Context<GenericPopupContext>().buttonsList[0].onButtonPressed.Invoke();
        Assert.Equal("shopMenu", windows.GetCurrentWindowId());

        GaltanoNativeIAP.IAPManager.TestAcceptPayments(true);
        GaltanoNativeIAP.IAPManager.TestSetPrice("com.example.starter_pack", "4.99", "$");
        windows.OpenWindow("starterPackMenu", false, new MenuStarterPackWndContext { starterPackBoxShop = offer });
        Tap(Top<MenuStarterPackWndContent>().transform.Find("Buy"));
        Assert.Equal("openBoxMenu", windows.GetCurrentWindowId());
        Assert.Equal(1000, Currency(Gold));
        Assert.False(LocalSettings.ShowStarterPackIcon);
        Assert.Equal(1, Context<OpenBoxWndContext>().productBoxId);

        // Three days after the player's start the shop no longer offers it.
        JsonObject state = (JsonObject)typeof(GameServerStandIn.GameServer).GetField("state", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        state["players"][User.Instance.GetUserCredentials.id.ToString()]["startedAt"] = DateTime.UtcNow.AddDays(-4).ToString("yyyy-MM-dd HH:mm:ss");
        Assert.Equal(new[] { "deals 2", "Basic box", "Gold pack" }, ShopWindow().shopList.itemList.ConvertAll(Column));
    }

    [Fact]
    public void TheSagaMenuOffersTheStarterPackOnceThenTheTopBarIconOffersItUntilItsTimeRunsOut() {
        Boot();
        User.Instance.nextDailyLoginDate = DateTime.MaxValue;
        User.Instance.GetCurrentGifts();
        GenericAnnouncementManager.Instance.HasAnnouncements = false;
        MainMenuTopContainer bar = new GameObject("bar", typeof(Gfx2DRect)).AddComponent<MainMenuTopContainer>();

        windows.OpenWindow("sagaBattlesMenu", true);
        Assert.True(Run(() => windows.GetCurrentWindowId() == "starterPackMenu"));
        Assert.Equal("Starter pack", Top<MenuStarterPackWndContent>().packName.text);
        Assert.True(bar.starterPackIcon.activeSelf);

        // Shown once: the next opening leaves it to the icon.
        windows.CloseAllWindows();
        windows.OpenWindow("sagaBattlesMenu", true);
        EngineHost.Step(30);
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        bar.OnStarterPackPressed();
        Assert.Equal("starterPackMenu", windows.GetCurrentWindowId());
        windows.CloseWindow();

        // Four days on, its three days have run out.
        User.Instance.lastUserGetShopAvailable = User.Instance.lastUserGetShopAvailable.AddDays(-4);
        bar.UpdateInterface();
        bar.OnStarterPackPressed();
        Assert.False(bar.starterPackIcon.activeSelf);
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
    }
}
