/*
 * Price kinds coded 1 to 3; NONE is 3, so zero, the default, names no member.
 */
namespace MelmeVio.Data {
    public enum ShopItem_PriceType
    {
        IAP = 1,
        IN_GAME_CURRENCY = 2,
        NONE = 3
    }
}
