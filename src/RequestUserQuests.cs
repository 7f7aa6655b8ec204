using System;

/// <summary>
/// The player's quests: GET lists them, PUT of a HelperUpdate claims the reward of that quest.
/// </summary>
public class RequestUserQuests : NetRequestBase
{
    [Serializable]
    public class HelperUpdate
    {
        public int id;
    }

    public RequestUserQuests(RequestManager _manager) : base(_manager, "user/quests")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + ((HelperUpdate)data).id : apiName;
    }
}
