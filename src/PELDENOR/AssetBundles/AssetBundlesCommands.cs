/*
 * Command codes 1 to 5 for bundle upkeep, with NONE as zero and so the default value.
 */
namespace PELDENOR.AssetBundles
{
    public enum AssetBundlesCommands
    {
        NONE = 0,
        COPY_ALL_FROM_SOURCE_TO_DESTINATION_GROUP = 1,
        REMOVE_UNUSED_ASSET_BUNDLE_NAMES = 2,
        FORCE_REMOVE_SELECTED_ASSET_BUNDLE_NAME = 3,
        CHECK_AND_UPDATE_SETTINGS = 4,
        CLEAR_ASSET_BUNDLES_LOCAL_RMS = 5
    }
}
