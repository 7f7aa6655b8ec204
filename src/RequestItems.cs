/// <summary>
/// The items table (GET api/items).
/// </summary>
public class RequestItems : NetRequestBase
{
    public RequestItems(RequestManager _manager) : base(_manager, "items")
    {
    }
}
