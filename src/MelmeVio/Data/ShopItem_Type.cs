/*
 * Item kinds coded 0 to 6, with NONE as zero and so the default.
 */
namespace MelmeVio.Data {
    public enum ShopItem_Type
    {
        NONE = 0,
        BUNDLE = 1,
        PACK = 2,
        ADVENTURE = 3,
        AVATAR = 4,
        CARD_BACK = 5,
        BOX = 6
    }
}
