using System;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// The local record of the bundles (saved as JSON under the settings' rms location): the list
    /// as last known, with each bundle's location, plus the version it was made for.
    /// </summary>
    [Serializable]
    public class AssetBundlesRMS : AssetBundlesList
    {
        public int version;
        public string lastAppVersion;

        public AssetBundlesRMS(int _version)
        {
            version = _version;
            lastAppVersion = UnityEngine.Application.version;
        }

        public void UnloadAllLoadedAssetBundles()
        {
            foreach (AssetBundlesListElement element in resources)
            {
                UnloadAllLoadedAssetBundles(element);
            }
        }

        public void UnloadAllLoadedAssetBundles(AssetBundlesListElement element)
        {
            if (element.assets != null)
            {
                foreach (AssetBundlesListElementAsset asset in element.assets)
                {
                    asset.UnloadAssetBundle();
                }
            }
        }
    }
}
