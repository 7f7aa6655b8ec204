using System.Linq;
using System.Text.Json.Nodes;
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

    static string[] Names(Gfx2DListCtrlLite list) {
        return list.itemList.ConvertAll(i => ((MenuDeckItem)i).deckName.text).ToArray();
    }

    [Fact]
    public void TheCollectionShowsThePlayersCardsAndLeadsThroughTheDecksToTheDeckEditor() {
        MenuCardCollectionWndContent collection = Cards();
        Assert.Equal(new[] { "Recruit", "Scout", "Strike", "Guard" },
            collection.cardsCollectionPage.cardsListDraw.itemList.ConvertAll(i => ((CardFullItemData)i.data).cardAsset.displayName));

        Tap(collection.transform.Find("Decks"));
        Assert.Equal("decksCollectionMenu", windows.GetCurrentWindowId());
        Assert.True(windows.IsWindowIdFirst("decksCollectionMenu"));
        Gfx2DListCtrlLite list = Top<MenuDecksCollectionWndContent>().decksList;
        Assert.Equal(new[] { CardMetaManager.Instance.customDecks[0].deckName }, Names(list));

        Tap(list.itemList[0]);
        Assert.True(windows.IsWindowIdFirst("deckEditMenu"));
        Assert.Same(CardMetaManager.Instance.customDecks[0], Context<MenuDeckEditWndContext>().deckItem);
    }

    [Fact]
    public void TheDeckChosenBeforeABattleBecomesTheDefaultDeckOnTheServer() {
        // A second deck on the server, a copy of the first (deck ids are the server's, far below
        // this one's); level 2 opens the phone calls, whose battle offers the deck choice.
        MenuSagaBattlesWndContent saga = SagaMenu(p => {
            JsonNode copy = p["decks"][0].DeepClone();
            copy["id"] = 1000000 + (int)copy["id"];
            copy["name"] = "Second";
            ((JsonArray)p["decks"]).Add(copy);
            p["inventory"]["level"] = 2;
        });
        Deck first = User.Instance.GetDefaultDeck();

        Tap(saga.m_bottomContainer.transform.Find("MenuPhonecalls"));
        Tap(Top<MenuPhonecallsWndContent>().holderBattle.transform.Find("ChangeDeck"));
        Gfx2DListCtrlLite list = Top<MenuDeckSelectWndContent>().decksList;
        Assert.Equal(new[] { first.deckName, "Second" }, Names(list));
        Tap(list.itemList[1]);
        Assert.Equal("phonecallsMenu", windows.GetCurrentWindowId());
        Deck second = User.Instance.GetDefaultDeck();
        Assert.Equal("Second", second.deckName);

        // The server keeps the choice.
        Assert.True(Run(() => (int?)ServerPlayer()["userData"]?["defaultDeck"] == second.id));
    }

    [Fact]
    public void ABoxOfferShowsItsCardsByRarityAndPriceAndItsBuyPaysAndOpensTheBoxElseLeadsToTheShop() {
        // Gold for one box, even with the 50 the box gives.
        Tap(SagaMenu(p => SetServerCount(p, "currencies", 5, 140)).m_bottomContainer.transform.Find("MenuShop"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        ShopListItem.ProductSlot tile = ((ShopListItem)Top<MenuShopWndContent>().shopList.itemList[1]).columnSlot;

        Tap(tile.buyButton);
        MenuGachaDetailsWndContent details = Top<MenuGachaDetailsWndContent>();
        Assert.Equal("Basic box", details.title.text);
        Assert.Equal(new[] { "COMMON", "RARE", "EPIC" }, details.cardsPerRarityList.itemList.ConvertAll(i => ((GachaCardRarityListElem)i).rarityTxt.text));
        Assert.Equal("100", details.price.costText.text);

        Tap(details.transform.Find("Buy"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "openBoxMenu"));
        Assert.Equal(40, Currency(5));
        OpenBoxWndContext box = Context<OpenBoxWndContext>();
        Assert.Equal(1, box.productBoxId);
        Assert.Equal(OpenBoxWndContext.Origin.SHOP_BOUGHT_BOX, box.origin);
        // Taps open the box and reveal its rewards one by one; the last closes it.
        Transform tapArea = Top<OpenBoxWndContent>().transform.Find("TapArea");
        Assert.True(EngineHost.RunUntil(() => {
            if (windows.GetCurrentWindowId() == "openBoxMenu") Tap(tapArea);
            return windows.GetCurrentWindowId() == "shopMenu";
        }, 3000));

        // Short of the price: the go-to-shop popup says so, and nothing is charged.
        Tap(tile.buyButton);
        Tap(Top<MenuGachaDetailsWndContent>().transform.Find("Buy"));
        Assert.Equal("goToShopMenu", windows.GetCurrentWindowId());
        Assert.Equal("You need more currency to buy this box.", Top<MenuGoToShopWndContent>().messageText.text);
        Assert.Equal(90, Currency(5));
    }

    [Fact]
    public void GoToShopSaysWhatIsMissingAndOpensTheShop() {
        // One Recruit: the gold for its upgrade is there, the copies are not.
        MenuCardCollectionWndContent collection = Cards(p => SetServerCount(p, "cards", 101, 1));
        Tap(collection.cardsCollectionPage.cardsListDraw.itemList[0]);
        Tap(Top<MenuCardDetailsWndContent>().transform.Find("Upgrade"));
        Tap(Top<MenuCardUpgradeWndContent>().transform.Find("Upgrade"));
        MenuGoToShopWndContent goToShop = Top<MenuGoToShopWndContent>();
        Assert.Equal("Not enough copies of this card for its upgrade.", goToShop.messageText.text);

        Tap(goToShop.transform.Find("GoToShop"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        Assert.True(windows.IsWindowIdFirst("shopMenu"));
    }
}
