using System;
using System.Collections.Generic;

/// <summary>
/// The player's game settings (property name and JSON value): GET lists them, POST adds a
/// property, PUT changes the one of its id; both answer with the stored Helper.
/// </summary>
public class RequestUserGameSettings : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public int id;
        public string property;
        public string propertyValue;
    }

    [Serializable]
    public class HelperUpdate : Helper
    {
    }

    [Serializable]
    public class HelperEnvelope
    {
        public List<Helper> collection = new List<Helper>();
    }

    public RequestUserGameSettings(RequestManager _manager) : base(_manager, "user/game_settings")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + ((Helper)data).id : apiName;
    }
}
