using System;
using System.Collections.Generic;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// One bundle group: where its bundles are downloaded from, the hash of its content and its
    /// bundles.
    /// </summary>
    [Serializable]
    public class AssetBundlesListElement
    {
        public AssetBundlesGroupsTypes type = AssetBundlesGroupsTypes.UNASSIGNED;
        public string address = string.Empty;
        public string assets_hash = DEFAULT_ASSETS_HASH();
        public List<AssetBundlesListElementAsset> assets = new List<AssetBundlesListElementAsset>();

        /// <summary>
        /// The hash of a group that holds nothing yet; sent for groups not known locally.
        /// </summary>
        public static string DEFAULT_ASSETS_HASH()
        {
            return "0";
        }

        public AssetBundlesListElement()
        {
        }

        public AssetBundlesListElement(AssetBundlesGroupsTypes _type)
        {
            type = _type;
        }

        public AssetBundlesListElementAsset FindListElementAsset(string name)
        {
            return assets.Find(x => x.name == name);
        }

        /// <summary>
        /// The group hash is the MD5 of its bundles' hashes in order; an empty group has the
        /// default hash.
        /// </summary>
        public void UpdateAssetsHash(AssetBundlesUtilsAbstract utils)
        {
            if (assets.Count == 0)
            {
                assets_hash = DEFAULT_ASSETS_HASH();
                return;
            }
            string hashes = string.Empty;
            foreach (AssetBundlesListElementAsset asset in assets)
            {
                hashes += asset.hash;
            }
            assets_hash = utils.GetStringMD5(hashes);
        }
    }
}
