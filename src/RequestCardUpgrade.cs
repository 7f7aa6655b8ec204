/// <summary>
/// Upgrades the player's copies of the card given to Init for the upgrade cost
/// (PUT api/user/cards/{id}/upgrade).
/// </summary>
public class RequestCardUpgrade : NetRequestBase
{
    public RequestCardUpgrade(RequestManager _manager) : base(_manager, "user/cards")
    {
    }

    protected override string GetPath()
    {
        return apiName + "/" + ((CardAsset)data).id + "/upgrade";
    }

    protected override string GetPayload()
    {
        return string.Empty;
    }
}
