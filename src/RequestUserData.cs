using MelmeVio.User;

/// <summary>
/// The player's user data record (default deck, battle incentives): GET reads it, POST creates it
/// in full, PUT updates the record of its resource id.
/// </summary>
public class RequestUserData : NetRequestBase
{
    public RequestUserData(RequestManager _manager, MethodEnum _method, UserData _userData) : base(_manager, "user/data")
    {
        Init(_method, _userData);
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + ((UserData)data).GetResourceId() : apiName;
    }

    protected override string GetPayload()
    {
        return data == null ? string.Empty : ((UserData)data).ToPayload(method == MethodEnum.post);
    }
}
