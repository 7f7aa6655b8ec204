/// <summary>
/// The player's inventory (GET api/user/inventory).
/// </summary>
public class RequestUserInventory : NetRequestBase
{
    public RequestUserInventory(RequestManager _manager) : base(_manager, "user/inventory")
    {
    }
}
