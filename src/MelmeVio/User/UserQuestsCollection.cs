using System;
using System.Collections.Generic;
using MelmeVio.Data;
using MelmeVio.DataRepresentation;

namespace MelmeVio.User
{
    /// <summary>
    /// The player's quests: the server's quest configurations and, from their missions, the
    /// quests the game shows and claims.
    /// </summary>
    public class UserQuestsCollection : ServerDataCollection<UserQuestsCollection.QuestsConfigurationEnv>
    {
        [Serializable]
        public class QuestsConfigurationEnv
        {
            public List<QuestsConfiguration> collection = new List<QuestsConfiguration>();
        }

        public List<ActiveQuest> quests = new List<ActiveQuest>();

        /// <summary>
        /// Completed quests not yet claimed; claiming one counts it down.
        /// </summary>
        public int nbOfCompletedQuests;

        public UserQuestsCollection()
        {
            fileName = "UserQuestsCollection";
        }

        protected override void ConstructFromString(string str)
        {
            base.ConstructFromString(str);
            quests.Clear();
            foreach (QuestsConfiguration configuration in env.collection)
            {
                configuration.missions.ForEach(x => quests.Add(new ActiveQuest(x)));
            }
            nbOfCompletedQuests = quests.FindAll(x => x.status == QuestStatus.COMPLETED).Count;
        }

        public void OnReceivedUserQuests(string str)
        {
            OnReceivedDataFromServer(str);
        }
    }
}
