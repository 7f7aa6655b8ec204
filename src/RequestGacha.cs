/// <summary>
/// The gacha boxes table (GET api/gacha_boxes); a PUT of a box id opens that box for the player
/// (PUT api/user/gacha_boxes/{id}) and answers the rewards.
/// </summary>
public class RequestGacha : NetRequestBase
{
    public RequestGacha(RequestManager _manager) : base(_manager, "gacha_boxes")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? "user/" + apiName + "/" + data : apiName;
    }
}
