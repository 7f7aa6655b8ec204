using System;

namespace MelmeVio.Data
{
    /// <summary>
    /// A scenario battle row of the server; the game's own data comes from its assets, so only the id is
    /// read.
    /// </summary>
    [Serializable]
    public class ServerScenarioBattle
    {
        public int id;
    }

    public class ScenarioBattlesCollection : ServerDataCollection<ScenarioBattlesCollectionEnvelope>
    {
        public ScenarioBattlesCollection()
        {
            fileName = "ScenarioBattlesCollection";
        }
    }
}
