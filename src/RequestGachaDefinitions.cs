/// <summary>
/// The gacha box definitions table (GET api/gacha_box_definitions).
/// </summary>
public class RequestGachaDefinitions : NetRequestBase
{
    public RequestGachaDefinitions(RequestManager _manager) : base(_manager, "gacha_box_definitions")
    {
    }
}
