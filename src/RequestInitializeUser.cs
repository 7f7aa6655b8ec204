/// <summary>
/// Gives a newly registered player its starting inventory (POST api/user/initialize).
/// </summary>
public class RequestInitializeUser : NetRequestBase
{
    public RequestInitializeUser(RequestManager _manager) : base(_manager, "user/initialize")
    {
        method = MethodEnum.post;
    }
}
