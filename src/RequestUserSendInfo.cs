using System;

/// <summary>
/// Sends the device's advertising ids (POST api/user/info).
/// </summary>
public class RequestUserSendInfo : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public string idfa;
        public string aaid;
    }

    public RequestUserSendInfo(RequestManager _manager, string _idfa, string _aaid) : base(_manager, "user/info")
    {
        Init(MethodEnum.post, new Helper { idfa = _idfa, aaid = _aaid });
    }
}
