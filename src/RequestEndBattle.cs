using System;
using System.Collections.Generic;
using MelmeVio.Data;

/// <summary>
/// Ends the scenario battle whose id is given to Init with the exit state given here
/// (PUT api/user/battles/{id}/end); a win answers the rewards and level-ups granted.
/// </summary>
public class RequestEndBattle : NetRequestBase
{
    [Serializable]
    public class LevelUpReward
    {
        public int level;
        public List<ServerReward> rewards = new List<ServerReward>();
    }

    [Serializable]
    public class HelperResponse
    {
        public List<ServerReward> battleReward = new List<ServerReward>();
        public bool isLevelUp;
        public List<LevelUpReward> levelUpReward = new List<LevelUpReward>();
        /// <summary>
        /// The server date at which the energy is full again.
        /// </summary>
        public string remainingEnergy;
    }

    LevelManager.ExitGameState exitState;

    public RequestEndBattle(RequestManager _manager, LevelManager.ExitGameState _exitState) : base(_manager, "user/battles")
    {
        exitState = _exitState;
    }

    protected override string GetPath()
    {
        return apiName + "/" + data + "/end";
    }

    protected override string GetPayload()
    {
        return "{\"exitState\":\"" + exitState + "\"}";
    }
}
