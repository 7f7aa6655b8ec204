/// <summary>
/// The card unlocks table (GET api/cards_unlock).
/// </summary>
public class RequestCardsUnlock : NetRequestBase
{
    public RequestCardsUnlock(RequestManager _manager) : base(_manager, "cards_unlock")
    {
    }
}
