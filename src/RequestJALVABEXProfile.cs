using System;

/// <summary>
/// The link to the player's account profile page (GET api/user/profile).
/// </summary>
public class RequestJALVABEXProfile : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public string link;
    }

    public RequestJALVABEXProfile(RequestManager _manager) : base(_manager, "user/profile")
    {
    }
}
