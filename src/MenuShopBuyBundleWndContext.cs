using MelmeVio.Data;

/// <summary>
/// The shop bundle the buy popup confirms.
/// </summary>
public class MenuShopBuyBundleWndContext : Gfx2DWindowContext
{
	public ShopServer shopBundle;
}
