/*
 * Concrete asset bundle settings: currentVersion reports 7, which ComputeResourcesURI places as
 * the first path segment, and the list location for a target reuses the base
 * platformServerLocation.
 */
namespace PELDENOR.AssetBundles
{
    public class AssetBundlesSettings : AssetBundlesSettingsAbstract
    {
        public AssetBundlesSettings() : base()
        {
        }
        public override int currentVersion()
        {
            return 7;            
        }

        public override string serverURL()
        {
            return string.Empty;
        }
        public override string serverAssetBundlesListLocation(AssetBundlesTarget eAssetBundlesTarget)
        {
            return platformServerLocation(eAssetBundlesTarget);
        }
    }
}
