namespace MelmeVio.Data
{
    /// <summary>
    /// Server quests types
    /// </summary>
    public enum ServerQuestType {
        /// <summary>
        /// These are explicit values starting at 1, so no kind has the default value 0.
        /// </summary>
        Unique = 1,
        Daily = 2,
        Scenario = 3
    }
}
