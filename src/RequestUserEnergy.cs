/// <summary>
/// The player's energy records (GET api/user/energy).
/// </summary>
public class RequestUserEnergy : NetRequestBase
{
    public RequestUserEnergy(RequestManager _manager) : base(_manager, "user/energy")
    {
    }
}
