/// <summary>
/// The daily login sets table (GET api/daily_login).
/// </summary>
public class RequestDailyLogin : NetRequestBase
{
    public RequestDailyLogin(RequestManager _manager) : base(_manager, "daily_login")
    {
    }
}
