using MelmeVio.Data;

/// <summary>
/// The starter pack offer the starter pack window shows.
/// </summary>
public class MenuStarterPackWndContext : Gfx2DWindowContext
{
	public ShopServer starterPackBoxShop;
}
