/// <summary>
/// The shop table (GET api/shop).
/// </summary>
public class RequestShop : NetRequestBase
{
    public RequestShop(RequestManager _manager) : base(_manager, "shop")
    {
    }
}
