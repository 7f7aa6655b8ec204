using System;

namespace MelmeVio.Data
{
    /// <summary>
    /// A scenario row of the server; the game's own data comes from its assets, so only the id is
    /// read.
    /// </summary>
    [Serializable]
    public class ServerScenario
    {
        public int id;
    }

    public class ScenariosCollection : ServerDataCollection<ScenariosCollectionEnvelope>
    {
        public ScenariosCollection()
        {
            fileName = "ScenariosCollection";
        }
    }
}
