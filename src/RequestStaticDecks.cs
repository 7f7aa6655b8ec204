/// <summary>
/// The static decks table (GET api/decks).
/// </summary>
public class RequestStaticDecks : NetRequestBase
{
    public RequestStaticDecks(RequestManager _manager) : base(_manager, "decks")
    {
    }
}
