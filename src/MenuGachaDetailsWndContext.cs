using MelmeVio.Data;

/// <summary>
/// The shop offer of a box, shown in the box details popup before it is bought.
/// </summary>
public class MenuGachaDetailsWndContext : Gfx2DWindowContext
{
	public ShopServer gachaBoxShop;
}
