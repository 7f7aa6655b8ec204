/*
 * Five states coded 0 to 4; ABG_IDLE is zero and so the default.
 */
namespace PELDENOR.AssetBundles
{
    public enum ABGameStates
    {
        ABG_IDLE = 0,
        STOPPED = 1,
        CHECK_MANDATORY = 2,
        UPDATE_RESOURCES_LIST = 3,
        DOWNLOAD_TOURNAMENT = 4,        
    }
}
