/*
 * Build target codes; the COUNT member is 4, matching the four targets above it.
 */
namespace PELDENOR.AssetBundles
{
    public enum AssetBundlesTarget
    {
        StandaloneOSX = 2,
        iOS = 9,
        Android = 13,
        StandaloneWindows64 = 19,
        AssetBundlesTargets_COUNT = 4
    }
}
