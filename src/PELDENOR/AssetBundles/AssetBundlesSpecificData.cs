using System.Collections.Generic;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// The game's bundle choices, set on the manager as a data asset.
    /// </summary>
    public class AssetBundlesSpecificData : ScriptableObject
    {
        [Tooltip("Save the local bundles record encrypted")]
        public bool enableEncryption;

        [Tooltip("Groups whose bundles depend on each other: they load, and are replaced, together")]
        public List<AssetBundlesGroupsTypes> groupsWithDependencies = new List<AssetBundlesGroupsTypes>();

        public bool IsGroupWithDependencies(AssetBundlesGroupsTypes groupType)
        {
            return groupsWithDependencies.Contains(groupType);
        }
    }
}
