using UnityEngine;

/// <summary>
/// A product of the client (a currency, item, avatar, special item or box), named by id, the
/// server tables' clientId, with its visuals.
/// </summary>
[CreateAssetMenu(fileName = "ProductAsset", menuName = "CardGame/Meta/ProductAsset", order = 0)]
public class ProductAsset : ScriptableObject
{
    public string id;
    public string displayName;

    public GameObject uiPrefab;
    public GameObject uiPrefabSmall;
    public GameObject uiPrefabVerySmall;

    public ResourceProductAsset uiPrefabRes = new ResourceProductAsset();
    public ResourceProductBonusVisual uiFullPrefabRes = new ResourceProductBonusVisual();
}
