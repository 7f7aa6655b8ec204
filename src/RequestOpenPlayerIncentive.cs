/// <summary>
/// Opens one of the player's battle incentive boxes, the reward id given to Init
/// (api/user/incentives/{id}); answers the rewards.
/// </summary>
public class RequestOpenPlayerIncentive : NetRequestBase
{
    public RequestOpenPlayerIncentive(RequestManager _manager) : base(_manager, "user/incentives")
    {
    }

    protected override string GetPath()
    {
        return apiName + "/" + data;
    }
}
