/// <summary>
/// The avatars table (GET api/avatars).
/// </summary>
public class RequestAvatars : NetRequestBase
{
    public RequestAvatars(RequestManager _manager) : base(_manager, "avatars")
    {
    }
}
