/*
 * Three list choices; CUSTOM is zero and so the default.
 */
namespace PELDENOR.AssetBundles
{
    public enum EmbeddedListTypes
    {
        CUSTOM,
        EMBEDDED_ALL,
        EMBEDDED_NONE,
    }
}
