using System.Collections.Generic;
using PELDENOR.AssetBundles;

/// <summary>
/// The asset-bundle list of the bundle groups given to Init, each with the hash the game holds
/// (GET api/resources/{version}/{platform}?{group}={hash}...). The list is asked of the game's
/// server: the version and platform in its path come from the bundle manager's settings.
/// </summary>
public class RequestABList : NetRequestBase
{
    public RequestABList(RequestManager _manager, AssetBundlesSettings _settings) : base(_manager, "resources")
    {
    }

    protected override string GetPath()
    {
        return apiName + AssetBundlesManager.ComputeResourcesURI((List<AssetBundlesGroupsTypes>)data);
    }
}
