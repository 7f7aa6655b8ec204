using System;
using System.Collections.Generic;
using MelmeVio.Data;

namespace MelmeVio.User
{
    /// <summary>
    /// One mission of a quest configuration, as the server sends it.
    /// </summary>
    [Serializable]
    public class QuestsData
    {
        public int id;
        public string name;
        public string description;
        public bool claimed;
        public MissionTarget target = new MissionTarget();
        public List<ServerReward> rewards = new List<ServerReward>();
    }
}
