using System;

/// <summary>
/// Starts the scenario battle whose id is given to Init, spending its energy
/// (PUT api/user/battles/{id}/start).
/// </summary>
public class RequestStartBattle : NetRequestBase
{
    [Serializable]
    public class Response
    {
        public ulong missionUniqueId;
        /// <summary>
        /// The server date at which the energy is full again.
        /// </summary>
        public string remainingEnergy;
    }

    /// <summary>
    /// For a phone call the server picks the battle, and dates the call.
    /// </summary>
    [Serializable]
    public class PhonecallResponse
    {
        public int scenarioBattle;
        public string startDate;
    }

    public RequestStartBattle(RequestManager _manager) : base(_manager, "user/battles")
    {
    }

    protected override string GetPath()
    {
        return apiName + "/" + data + "/start";
    }
}
