/*
 * Options 0, 1 and 256; 1 and 256 are single distinct bits, so they can be ORed without overlap.
 */
namespace PELDENOR.AssetBundles
{
    public enum AssetBundlesBuildOptions
    {
        None = 0,
        UncompressedAssetBundle = 1,
        ChunkBasedCompression = 256
    }
}
