namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// A bundle waiting for download: its group, the group's address and the bundle's entry in the
    /// local record (whose location is set once the file is in).
    /// </summary>
    public class AssetBundleToDownload
    {
        public AssetBundlesGroupsTypes type;
        public string address;
        public AssetBundlesListElementAsset elementAsset;

        public AssetBundleToDownload(AssetBundlesGroupsTypes _type, string _address, AssetBundlesListElementAsset _elementAsset)
        {
            type = _type;
            address = _address;
            elementAsset = _elementAsset;
        }
    }
}
