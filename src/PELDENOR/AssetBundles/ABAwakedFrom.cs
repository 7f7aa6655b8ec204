/*
 * Three origins coded 0 to 2; NONE is zero and so the default.
 */
namespace PELDENOR.AssetBundles
{
    public enum ABAwakedFrom
    {
        NONE = 0,
        SPLASH_SCENE = 1,
        MAIN_SCENE = 2,
    }
}
