/*
 * Four object kinds coded 0 to 3; Type_Hand is the default.
 */
namespace PVP
{
    public enum GameObjectType
    {
        Type_Hand = 0,
        Type_Ingame = 1,
        Type_IngameEnc = 2,
        Type_Character = 3
    }
}
