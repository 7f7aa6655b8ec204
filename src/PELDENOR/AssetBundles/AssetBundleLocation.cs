/*
 * Five bundle locations, from NONE at zero to DOWNLOADED_OLD at four.
 */
namespace PELDENOR.AssetBundles
{
    public enum AssetBundleLocation
    {
        NONE,
        EMBEDDED,
        TO_DOWNLOAD,
        DOWNLOADED,
        DOWNLOADED_OLD
    }
}
