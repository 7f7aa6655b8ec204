/// <summary>
/// Main menu entries; NONE is zero, and the others count up from one in order.
/// </summary>
public enum MainMenuItemType
{
	NONE = 0,
	MenuQuests,
	MenuProfile,
	MenuCoins,
	MenuDiamonds,
	MenuSettings,
	MenuShop,
	MenuPlay,
	MenuCards,
	MenuStories,
	MenuPhonecalls,
	MenuPVP,
    MenuArena,
	MenuEvents
}
