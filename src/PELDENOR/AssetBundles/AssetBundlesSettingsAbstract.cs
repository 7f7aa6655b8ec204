using System.IO;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// Where the bundles live: the local record and downloaded bundles under persistentDataPath
    /// (by version, then group), shipped ones under streamingAssetsPath, and the server's folders
    /// (by version, platform, group).
    /// </summary>
    public abstract class AssetBundlesSettingsAbstract
    {
        /// <summary>
        /// Passed to AssetBundle.Unload when a bundle is unloaded; set by the manager.
        /// </summary>
        public static bool onUnloadUnloadAllLoadedObjects = true;

        public string rmsFileName = "AssetBundlesRMS.json";
        public string listFileName = "AssetBundlesList.json";

        public abstract int currentVersion();

        public abstract string serverURL();

        public abstract string serverAssetBundlesListLocation(AssetBundlesTarget eAssetBundlesTarget);

        /// <summary>
        /// Free space kept on the device beyond the bundles to download, in bytes (10 MB).
        /// </summary>
        public virtual ulong minDiskSpaceBuffer()
        {
            return 10000000ul;
        }

        public string platformFolder(AssetBundlesTarget eAssetBundlesTarget)
        {
            return eAssetBundlesTarget.ToString();
        }

        public string rmsLocation()
        {
            return Path.Combine(Application.persistentDataPath, "AssetBundles");
        }

        public string rmsVersionLocation(int version)
        {
            return Path.Combine(rmsLocation(), version.ToString());
        }

        public string rmsGroupVersionLocation(int version, AssetBundlesGroupsTypes groupType)
        {
            return Path.Combine(rmsVersionLocation(version), groupType.ToString());
        }

        public string platformEmbeddedLocation(AssetBundlesTarget eAssetBundlesTarget)
        {
            return Path.Combine(Application.streamingAssetsPath, "AssetBundles", platformFolder(eAssetBundlesTarget));
        }

        public string platformServerLocation(AssetBundlesTarget eAssetBundlesTarget)
        {
            return serverURL() + "/" + currentVersion() + "/" + platformFolder(eAssetBundlesTarget);
        }

        public string groupPlatformServerLocation(AssetBundlesTarget eAssetBundlesTarget, AssetBundlesGroupsTypes groupType)
        {
            return platformServerLocation(eAssetBundlesTarget) + "/" + groupType.ToString();
        }
    }
}
