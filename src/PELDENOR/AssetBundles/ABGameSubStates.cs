namespace PELDENOR.AssetBundles
{
    public enum ABGameSubStates
    {
        /// <summary>
        /// Values run 0 to 11 across all groups, so every sub-state is unique. The prefix names its
        /// ABGameStates group.
        /// </summary>
        IDLE__START = 0,

        MANDATORY__START = 1,
        MANDATORY__CHECK_FOR_PID = 2,
        MANDATORY__DOWNLOAD_LIST = 3,
        MANDATORY__CHECK_FOR_MODIFICATIONS = 4,
        MANDATORY__WAIT_FOR_USER_CONSENT = 5,
        MANDATORY__DOWNLOAD_BUNDLES = 6,
        MANDATORY__END = 7,
        MANDATORY__FORCE_SKIP = 11,

        /// <summary>
        /// The tournament steps continue the numbering after MANDATORY__END = 7.
        /// </summary>
        TOURNAMENT__START = 8,
        TOURNAMENT__DOWNLOAD_BUNDLES = 9,
        TOURNAMENT__END = 10
    }
}
