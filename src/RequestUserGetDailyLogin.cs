/// <summary>
/// The player's daily login state (GET api/user/daily_login); a PUT claims today's reward.
/// </summary>
public class RequestUserGetDailyLogin : NetRequestBase
{
    public RequestUserGetDailyLogin(RequestManager _manager) : base(_manager, "user/daily_login")
    {
    }
}
