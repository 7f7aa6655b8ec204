using System.Collections.Generic;
using MelmeVio.Data;

/// <summary>
/// The box details popup ("gachaDetailsPopup", MenuGachaDetailsWndContext): the shop offer's box,
/// how many cards it holds, a row per rarity and its price. Its buy button buys the offer on the
/// server, then closes the popup and opens the box ("openBoxMenu"), which the server opens for the
/// player; a player short of the price is sent to the shop ("goToShopMenu"); back only closes it.
/// </summary>
public class MenuGachaDetailsWndContent : MenuWindowContent
{
    public Gfx2DMesh_Text title;
    public Gfx2DMesh_Text cardsCountText;
    public Gfx2DListCtrlLite cardsPerRarityList;
    public MelmeVio.UI.UICost price;
    public string noCurrencyLocalizedText;

    public override void OnOpen()
    {
        base.OnOpen();
        ShopServer offer = GetContext<MenuGachaDetailsWndContext>().gachaBoxShop;
        title.SetText(offer.name);
        price.Init((Reward)offer.price);
        GachaBoxElement box = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(offer.FirstGachaId);
        cardsCountText.SetText(string.Format(LocalizedTextsManager.Instance.GetLocalizedText("TXT_GACHA_CARDS"), box.totalCards));

        cardsPerRarityList.Clear();
        List<GachaBoxDefinition> definitions = StaticDataManager.Instance.GetGachaBoxDefinitionTableData.GetDefinitionsForGacha(box.id);
        for (Rarity rarity = Rarity.COMMON; rarity <= Rarity.LEGENDARY; rarity++)
        {
            GachaBoxDefinition definition = definitions.Find(x => x.refType == (int)ServerRewardType.Card && x.rarity == (int)rarity);
            if (definition != null)
            {
                cardsPerRarityList.AddItem(new GachaCardRarityListItemData() { def = definition }, false);
            }
        }
        Rect2D.RefreshLayout();
    }

    public void OnBuyBtnPressed()
    {
        ShopServer offer = GetContext<MenuGachaDetailsWndContext>().gachaBoxShop;
        if (!offer.TryBuyWithCurrency(delegate
        {
            WindowManager.Instance.CloseWindow();
            WindowManager.Instance.OpenWindow("openBoxMenu", false, new OpenBoxWndContext(offer.FirstGachaId, OpenBoxWndContext.Origin.SHOP_BOUGHT_BOX));
        }))
        {
            WindowManager.Instance.OpenWindow("goToShopMenu", false, new MenuGoToShopContext(noCurrencyLocalizedText));
        }
    }
}
