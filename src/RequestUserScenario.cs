/// <summary>
/// The player's scenario progress (GET api/user/scenarios).
/// </summary>
public class RequestUserScenario : NetRequestBase
{
    public RequestUserScenario(RequestManager _manager) : base(_manager, "user/scenarios")
    {
    }
}
