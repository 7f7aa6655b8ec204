/// <summary>
/// The card abilities table (GET api/card_abilities).
/// </summary>
public class RequestCardAbilities : NetRequestBase
{
    public RequestCardAbilities(RequestManager _manager) : base(_manager, "card_abilities")
    {
    }
}
