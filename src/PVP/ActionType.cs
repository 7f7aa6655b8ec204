/*
 * Action kinds numbered implicitly from zero, so inserting a member shifts every later value; Chat
 * is fixed apart at 100.
 */
namespace PVP
{
    public enum ActionType
    {
        PlayerData,
        DrawCard,
        DragCard,
        PlayCard,
        UserSelect,
        RandomSelect,
        EndTurn,
        MulliganActionEvent,
        SideAttack,
        SummonCard,
        ChooseAttributeTargetEvent,

        GetInHandCard = 9,
        Chat = 100
    }
}
