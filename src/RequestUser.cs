using System;

/// <summary>
/// The players' records. Without _updateUser it addresses the list (api/users): a POST registers a
/// player (with HelperSocial, one signed in through the social network), a GET with HelperSocial
/// finds the players linked to that social id. With _updateUser a PUT of a Helper updates the
/// record of Helper.id (api/users/{id}).
/// </summary>
public class RequestUser : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public int id;
        public string facebookToken;
    }

    [Serializable]
    public class HelperSocial
    {
        public string facebookToken;
    }

    bool updateUser;

    public RequestUser(RequestManager _manager, bool _updateUser) : base(_manager, "users")
    {
        updateUser = _updateUser;
        method = MethodEnum.post;
    }

    protected override string GetPath()
    {
        if (updateUser)
        {
            return apiName + "/" + ((Helper)data).id;
        }
        if (method == MethodEnum.get)
        {
            return apiName + "?facebookToken=" + Uri.EscapeDataString(((HelperSocial)data).facebookToken);
        }
        return apiName;
    }
}
