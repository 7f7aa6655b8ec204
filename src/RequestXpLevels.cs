/// <summary>
/// The XP levels table (GET api/xp_levels).
/// </summary>
public class RequestXpLevels : NetRequestBase
{
    public RequestXpLevels(RequestManager _manager) : base(_manager, "xp_levels")
    {
    }
}
