using System;
using System.Collections.Generic;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// The asset-bundle list: one element per bundle group. Read with JsonUtility from the server's
    /// list and from the embedded list.
    /// </summary>
    [Serializable]
    public class AssetBundlesList
    {
        public List<AssetBundlesListElement> resources = new List<AssetBundlesListElement>();

        /// <summary>
        /// Null when the list has no element of that group.
        /// </summary>
        public AssetBundlesListElement FindListElement(AssetBundlesGroupsTypes groupType)
        {
            return resources.Find(x => x.type == groupType);
        }
    }
}
