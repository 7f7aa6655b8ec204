/*
 * Two display layouts coded 1 and 2; zero, the default, names neither.
 */
namespace MelmeVio.Data {
    public enum ShopItem_DisplayType {
        COLUMN = 1,
        GRID = 2
    }
}
