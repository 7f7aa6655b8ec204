/*
 * Concrete asset bundle utilities whose only override returns a fixed string from
 * GetEncriptionKey.
 */
namespace PELDENOR.AssetBundles
{
    public class AssetBundlesUtils : AssetBundlesUtilsAbstract
    {

        public AssetBundlesUtils() : base()
        {

        }
        public override string GetEncriptionKey()
        {
            return "YOUR_ENCRYPTION_KEY";
        }
    }
}
