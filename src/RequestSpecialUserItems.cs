/// <summary>
/// The special user items table (GET api/special_user_items).
/// </summary>
public class RequestSpecialUserItems : NetRequestBase
{
    public RequestSpecialUserItems(RequestManager _manager) : base(_manager, "special_user_items")
    {
    }
}
