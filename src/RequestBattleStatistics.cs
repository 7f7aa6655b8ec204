using System;
using System.Collections.Generic;

/// <summary>
/// Sends one battle's statistics, which advance the player's quests
/// (PUT api/user/battle_statistics).
/// </summary>
public class RequestBattleStatistics : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public string name;
        public string value;
        public string data;
    }

    [Serializable]
    public class HelperRequest
    {
        public List<Helper> stats = new List<Helper>();
    }

    public RequestBattleStatistics(RequestManager _manager) : base(_manager, "user/battle_statistics")
    {
    }
}
