/// <summary>
/// Refills the player's energy for the refill cost in currency (PUT api/user/energy/refill).
/// </summary>
public class RequestRefillEnergy : NetRequestBase
{
    public RequestRefillEnergy(RequestManager _manager) : base(_manager, "user/energy/refill")
    {
        method = MethodEnum.put;
    }
}
