/// <summary>
/// The shop bundles available to the player (GET api/user/shop).
/// </summary>
public class RequestUserShopBundlesAvailable : NetRequestBase
{
    public RequestUserShopBundlesAvailable(RequestManager _manager) : base(_manager, "user/shop")
    {
    }
}
