/// <summary>
/// The cards table (GET api/cards).
/// </summary>
public class RequestCards : NetRequestBase
{
    public RequestCards(RequestManager _manager) : base(_manager, "cards")
    {
    }
}
