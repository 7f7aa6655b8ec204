using System.Linq;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// The card collection and decks screens, the deck choice before a battle, the box details and
/// go-to-shop popups, over a player the server stand-in registered.
/// </summary>
[Collection("engine")]
public class WindowTests : MenuTest
{
    static T Context<T>() where T : Gfx2DWindowContext {
        return GameObject.Find(WindowManager.Instance.GetCurrentWindowId()).GetComponent<Gfx2DWindowContextHolder>().context as T;
    }

    static Gfx2DListCtrlLite DecksList(Component window) {
        Gfx2DListCtrlLite list = Child<Gfx2DListCtrlLite>(window, "decks");
        list.templateItem = Child<MenuDeckItem>(list, "deck");
        return list;
    }

    static string[] Names(Gfx2DListCtrlLite list) {
        return list.itemList.ConvertAll(i => ((MenuDeckItem)i).deckName.text).ToArray();
    }

    [Fact]
    public void TheCollectionShowsThePlayersCardsAndLeadsThroughTheDecksToTheDeckEditor() {
        AddManager<NewObjectManager>("NewObjects");
        Boot();
        MenuCardCollectionWndContent collection = Window<MenuCardCollectionWndContent>("cardCollectionMenu");
        collection.cardsCollectionPage = Child<CardsCollectionCommonPage>(collection, "page");
        collection.cardsCollectionPage.cardsListDraw = Child<Gfx2DListCtrlLiteDrag>(collection.cardsCollectionPage, "cards");
        collection.cardsCollectionPage.cardsListDraw.templateItem = Child<Gfx2DListItem>(collection.cardsCollectionPage.cardsListDraw, "card");
        collection.cardsCollectionCommon = Child<CardsCollectionCommon>(collection, "common");
        collection.cardsCollectionCommon.classFilterPrefab = Prefab<ClassBookmarkList>("bookmarks").gameObject;
        MenuDecksCollectionWndContent decks = Window<MenuDecksCollectionWndContent>("decksCollectionMenu");
        decks.decksList = DecksList(decks);
        Window<Gfx2DWindowContent>("deckEditMenu");

        windows.OpenWindow("cardCollectionMenu", true);
        collection = Top<MenuCardCollectionWndContent>();
        Assert.Equal(new[] { "Recruit", "Scout", "Strike", "Guard" },
            collection.cardsCollectionPage.cardsListDraw.itemList.ConvertAll(i => ((CardFullItemData)i.data).cardAsset.displayName));

        collection.OnDecksBtnPressed();
        Assert.Equal("decksCollectionMenu", windows.GetCurrentWindowId());
        Assert.True(windows.IsWindowIdFirst("decksCollectionMenu"));
        Gfx2DListCtrlLite list = Top<MenuDecksCollectionWndContent>().decksList;
        Assert.Equal(new[] { CardMetaManager.Instance.customDecks[0].deckName }, Names(list));

        ((MenuDeckItem)list.itemList[0]).OnItemPressed();
        Assert.True(windows.IsWindowIdFirst("deckEditMenu"));
        Assert.Same(CardMetaManager.Instance.customDecks[0], Context<MenuDeckEditWndContext>().deckItem);
    }

    [Fact]
    public void TheDeckChosenBeforeABattleBecomesTheDefaultDeckOnTheServer() {
        Boot();
        MenuDeckSelectWndContent select = Window<MenuDeckSelectWndContent>("deckSelectMenu");
        select.decksList = DecksList(select);
        Window<Gfx2DWindowContent>("sagaConfirmBattleMenu");
        Deck first = User.Instance.GetDefaultDeck();
        Deck second = CardMetaManager.Instance.AddEmptyDeck("Second");

        windows.OpenWindow("sagaConfirmBattleMenu");
        windows.OpenWindow("deckSelectMenu");
        Gfx2DListCtrlLite list = Top<MenuDeckSelectWndContent>().decksList;
        Assert.Equal(new[] { first.deckName, "Second" }, Names(list));
        ((MenuDeckItem)list.itemList[1]).OnItemPressed();
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
        Assert.Same(second, User.Instance.GetDefaultDeck());

        // The server keeps the choice.
        UserData stored = new UserData();
        RequestUserData request = new RequestUserData(RequestManagerPlayer.Instance, RequestBase.MethodEnum.get, null);
        request.SetCallbacks(r => stored.FromPayload(r.GetResponsePayload()));
        RequestManagerPlayer.Instance.MakeRequest(request);
        Assert.True(Run(() => stored.GetDefaultDeckId() == second.id));
    }

    [Fact]
    public void ABoxOfferShowsItsCardsByRarityAndPriceAndItsBuyPaysAndOpensTheBoxElseLeadsToTheShop() {
        Boot("currency_gold");
        MenuGachaDetailsWndContent details = Window<MenuGachaDetailsWndContent>("gachaDetailsPopup");
        details.cardsPerRarityList = Child<Gfx2DListCtrlLite>(details, "rarities");
        GachaCardRarityListElem row = Child<GachaCardRarityListElem>(details.cardsPerRarityList, "rarity");
        row.colorsForRarity = new[] { Rarity.COMMON, Rarity.RARE, Rarity.EPIC }.Select(r => new GachaCardRarityListElem.RarityColorPair { rarity = r }).ToList();
        details.cardsPerRarityList.templateItem = row;
        Window<Gfx2DWindowContent>("shopMenu");
        Window<Gfx2DWindowContent>("openBoxMenu");
        ShopServer offer = StaticDataManager.Instance.GetShopTableData.collection_dict[1];

        windows.OpenWindow("shopMenu", true);
        windows.OpenWindow("gachaDetailsPopup", false, new MenuGachaDetailsWndContext { gachaBoxShop = offer });
        details = Top<MenuGachaDetailsWndContent>();
        Assert.Equal("Basic box", details.title.text);
        Assert.Equal(new[] { "COMMON", "RARE", "EPIC" }, details.cardsPerRarityList.itemList.ConvertAll(i => ((GachaCardRarityListElem)i).rarityTxt.text));
        Assert.Equal("100", details.price.costText.text);

        details.OnBuyBtnPressed();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "openBoxMenu"));
        Assert.Equal(400, Currency(5));
        OpenBoxWndContext box = Context<OpenBoxWndContext>();
        Assert.Equal(1, box.productBoxId);
        Assert.Equal(OpenBoxWndContext.Origin.SHOP_BOUGHT_BOX, box.origin);
        windows.CloseWindow(true);
        Assert.Equal("shopMenu", windows.GetCurrentWindowId());

        // Short of the price: the go-to-shop popup, and nothing is charged.
        Window<Gfx2DWindowContent>("goToShopMenu");
        User.Instance.GetInventory.currency_inventory.RemoveEntityOfId(5, 350);
        windows.OpenWindow("gachaDetailsPopup", false, new MenuGachaDetailsWndContext { gachaBoxShop = offer });
        Top<MenuGachaDetailsWndContent>().OnBuyBtnPressed();
        EngineHost.Step(10);
        Assert.Equal("goToShopMenu", windows.GetCurrentWindowId());
        Assert.Equal(50, Currency(5));
    }

    [Fact]
    public void GoToShopSaysWhatIsMissingAndOpensTheShop() {
        Boot();
        Window<MenuGoToShopWndContent>("goToShopMenu");
        Window<Gfx2DWindowContent>("shopMenu");
        LocalizedTextsAsset.LocalizedText text = new LocalizedTextsAsset.LocalizedText { textId = "NO_GOLD" };
        text.localizations.Add(new LocalizedTextsAsset.TextForLanguage { language = SystemLanguage.English, text = "Not enough gold" });
        LocalizedTextsManager.Instance.asset.text_data.Add(text);

        windows.OpenWindow("goToShopMenu", false, new MenuGoToShopContext("NO_GOLD"));
        Assert.Equal("Not enough gold", Top<MenuGoToShopWndContent>().messageText.text);
        Top<MenuGoToShopWndContent>().OnGoToShopBtnPressed();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        Assert.True(windows.IsWindowIdFirst("shopMenu"));
    }
}
