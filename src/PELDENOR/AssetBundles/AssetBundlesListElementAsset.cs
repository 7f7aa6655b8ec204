using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// One bundle of a group: its file name, its file's MD5 (hash), the hash of its content
    /// (data_hash), its size in bytes and where the file is. The loaded bundle is kept while in
    /// use.
    /// </summary>
    [Serializable]
    public class AssetBundlesListElementAsset
    {
        public string name = string.Empty;
        public string hash = string.Empty;
        public string data_hash = string.Empty;
        public long size;
        public AssetBundleLocation loc = AssetBundleLocation.NONE;

        [NonSerialized]
        public AssetBundle assetBundle;

        public AssetBundlesListElementAsset()
        {
        }

        public AssetBundlesListElementAsset(AssetBundlesListElementAsset other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// Copies the description and the location, not the loaded bundle.
        /// </summary>
        public void CopyFrom(AssetBundlesListElementAsset other)
        {
            name = other.name;
            hash = other.hash;
            data_hash = other.data_hash;
            size = other.size;
            loc = other.loc;
        }

        public bool IsDownloaded()
        {
            return loc == AssetBundleLocation.DOWNLOADED || loc == AssetBundleLocation.DOWNLOADED_OLD;
        }

        /// <summary>
        /// True when the file is on the device, shipped or downloaded.
        /// </summary>
        public bool IsAvailable()
        {
            return loc == AssetBundleLocation.EMBEDDED || IsDownloaded();
        }

        string GetFilePath(AssetBundlesTarget target, AssetBundlesGroupsTypes groupType, AssetBundlesSettingsAbstract settings)
        {
            if (loc == AssetBundleLocation.EMBEDDED)
            {
                return Path.Combine(settings.platformEmbeddedLocation(target), name);
            }
            return Path.Combine(settings.rmsGroupVersionLocation(settings.currentVersion(), groupType), name);
        }

        public void LoadAssetBundle(AssetBundlesTarget target, AssetBundlesGroupsTypes groupType, AssetBundlesSettingsAbstract settings)
        {
            if (assetBundle == null && IsAvailable())
            {
                assetBundle = AssetBundle.LoadFromFile(GetFilePath(target, groupType, settings));
            }
        }

        public IEnumerator LoadAssetBundleAsync(AssetBundlesTarget target, AssetBundlesGroupsTypes groupType, AssetBundlesSettingsAbstract settings)
        {
            if (assetBundle == null && IsAvailable())
            {
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(GetFilePath(target, groupType, settings));
                yield return request;
                assetBundle = request.assetBundle;
            }
        }

        public void UnloadAssetBundle()
        {
            if (assetBundle != null)
            {
                assetBundle.Unload(AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects);
                assetBundle = null;
            }
        }
    }
}
