/// <summary>
/// The gacha boxes table (GET api/gacha_boxes).
/// </summary>
public class RequestGacha : NetRequestBase
{
    public RequestGacha(RequestManager _manager) : base(_manager, "gacha_boxes")
    {
    }
}
