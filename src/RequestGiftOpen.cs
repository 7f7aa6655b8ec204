/// <summary>
/// Opens one of the player's gifts (PUT api/user/gifts/{id}); answers {"referenceId": ...}.
/// </summary>
public class RequestGiftOpen : NetRequestBase
{
    int giftId;

    public RequestGiftOpen(RequestManager _manager, int _giftId) : base(_manager, "user/gifts")
    {
        giftId = _giftId;
        method = MethodEnum.put;
    }

    protected override string GetPath()
    {
        return apiName + "/" + giftId;
    }
}
