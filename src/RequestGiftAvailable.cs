/// <summary>
/// The gifts available to the player (GET api/user/gifts).
/// </summary>
public class RequestGiftAvailable : NetRequestBase
{
    public RequestGiftAvailable(RequestManager _manager) : base(_manager, "user/gifts")
    {
    }
}
