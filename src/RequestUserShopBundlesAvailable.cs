/// <summary>
/// The shop bundles available to the player (GET api/user/shop); a PUT of an offer's id buys it
/// for its in-game-currency price (PUT api/user/shop/{id}) and answers the player's inventory.
/// </summary>
public class RequestUserShopBundlesAvailable : NetRequestBase
{
    public RequestUserShopBundlesAvailable(RequestManager _manager) : base(_manager, "user/shop")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + data : apiName;
    }
}
