using MelmeVio.Data;

/// <summary>
/// The bundle buy popup ("shopBuyBundleMenu", MenuShopBuyBundleWndContext): the shop offer's name
/// and price. Its buy button buys the offer on the server and reopens the shop; a player short of
/// the price is sent to the shop ("goToShopMenu"); back only closes it.
/// </summary>
public class MenuShopBuyBundleWndContent : MenuWindowContent
{
    public Gfx2DMesh_Text title;
    public MelmeVio.UI.UICost price;
    public string noCurrencyLocalizedText;

    public override void OnOpen()
    {
        base.OnOpen();
        ShopServer bundle = GetContext<MenuShopBuyBundleWndContext>().shopBundle;
        title.SetText(bundle.name);
        price.Init((Reward)bundle.price);
    }

    public void OnBuyBtnPressed()
    {
        if (!GetContext<MenuShopBuyBundleWndContext>().shopBundle.TryBuyWithCurrency(WindowManager.Instance.OpenShopMenuAsync))
        {
            WindowManager.Instance.OpenWindow("goToShopMenu", false, new MenuGoToShopContext(noCurrencyLocalizedText));
        }
    }
}
