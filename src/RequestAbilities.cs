/// <summary>
/// The abilities (hero characters) table (GET api/abilities).
/// </summary>
public class RequestAbilities : NetRequestBase
{
    public RequestAbilities(RequestManager _manager) : base(_manager, "abilities")
    {
    }
}
