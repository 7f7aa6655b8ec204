using System;
using MelmeVio.User;

namespace MelmeVio.DataRepresentation
{
    /// <summary>
    /// A quest the player has: its state and progress (0..100) on the quest data.
    /// </summary>
    [Serializable]
    public class ActiveQuest
    {
        /// The player's quest id, sent back when it is claimed.
        public int id;
        public QuestStatus status;
        public int progress;
        public QuestsAssetsRepresentation data = new QuestsAssetsRepresentation();

        public ActiveQuest()
        {
        }

        /// <summary>
        /// From a server mission: a target above 1 makes an incremental quest.
        /// </summary>
        public ActiveQuest(QuestsData mission)
        {
            id = mission.id;
            int target = Math.Max(1, mission.target.target);
            progress = Math.Min(100, mission.target.progress * 100 / target);
            status = mission.claimed ? QuestStatus.CLAIMED
                : mission.target.progress >= target ? QuestStatus.COMPLETED
                : mission.target.progress > 0 ? QuestStatus.IN_PROGRESS : QuestStatus.NOT_STARTED;
            data.id = mission.id;
            data.questTitle = mission.name;
            data.questDescription = mission.description;
            data.questType = target > 1 ? QuestsAssetsRepresentation.QuestType.Incremental : QuestsAssetsRepresentation.QuestType.Single;
            data.rewards = mission.rewards.ConvertAll(r => (Reward)r);
        }
    }
}
