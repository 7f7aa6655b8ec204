using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All the client's products.
/// </summary>
[CreateAssetMenu(fileName = "MelmeVioProductsAsset", menuName = "CardGame/Meta/MelmeVioProductsAsset", order = 0)]
public class MelmeVioProductsAsset : ScriptableObject
{
    public List<ProductAsset> products = new List<ProductAsset>();

    /// <summary>
    /// Null when no product has that id.
    /// </summary>
    public ProductAsset FindProductById(string id)
    {
        return products.Find(x => x.id == id);
    }
}
