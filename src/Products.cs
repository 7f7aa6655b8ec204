/*
 * Holds amounts of products for costs, rewards and production data. ProductAmount saves as
 * "productId=amount" and lists save as comma-terminated runs of these, e.g. "gold=5,gem=2,".
 * Loading looks each id up in LevelManager's product asset, and list loading keeps only the
 * entries whose product resolves. The other classes are serializable data holders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProductAmount
{
    [Overridable]
    public ProductAsset product;
    [Overridable]
    public int amount;

    public ProductAmount()
    { }

    public ProductAmount(ProductAsset _product, int _amount)
    {
        product = _product;
        amount = _amount;
    }

    /// <summary>
    /// An amount of zero counts as valid; only a negative amount or a missing product fails.
    /// </summary>
    public bool IsValid()
    {
        return product != null && amount >= 0;
    }

    /// <summary>
    /// The result is truncated toward zero, e.g. amount 5 and factor 1.5 give 7. A factor of zero
    /// or less, or a missing product, returns null.
    /// </summary>
    public ProductAmount NewByMul(float factor)
    {
        if (product == null || factor <= 0f)
            return null;

        ProductAmount newRes = new ProductAmount();
        newRes.product = product;
        newRes.amount = (int)(amount * factor);

        return newRes;
    }

    public ProductAmount Clone()
    {
        return new ProductAmount(product, amount);
    }

    public string SaveToString()
    {
        return (product == null ? string.Empty : product.id) + "=" + amount;
    }

    /// <summary>
    /// A missing amount part gives 0; the amount is parsed with Util.ParseInt.
    /// </summary>
    public void LoadFromString(string str)
    {
        string[] tokens = str.Split('=');
        if (tokens.Length < 1)
        {
            product = null;
            amount = 0;
        }
        else
        {
            product = LevelManager.Instance.productsAsset.FindProductById(tokens[0]);
            amount = tokens.Length < 2 ? 0 : Util.ParseInt(tokens[1]);
        }
    }

    /// <summary>
    /// Every entry, including the last, is followed by a comma.
    /// </summary>
    public static string SaveListToString(List<ProductAmount> productList)
    {
        string res = string.Empty;
        int countProduct = productList.Count;
        for (int i = 0; i < countProduct; ++i)
        {
            res += productList[i].SaveToString() + ",";
        }
        return res;
    }

    public static List<ProductAmount> LoadListFromString(string str)
    {
        List<ProductAmount> list = new List<ProductAmount>();

        string[] tokensArray = str.Split(',');
        int countProduct = tokensArray.Length;
        for (int i = 0; i < countProduct; ++i)
        {
            ProductAmount item = new ProductAmount();
            item.LoadFromString(tokensArray[i]);
            if (item.product != null)
                list.Add(item);
        }

        return list;
    }
}

/// <summary>
/// Float version of ProductAmount with no serialization helpers.
/// </summary>
public class ProductAmountF
{
    public ProductAsset product;
    public float amount;

    public ProductAmountF()
    { }

    public ProductAmountF(ProductAsset _product, float _amount)
    {
        product = _product;
        amount = _amount;
    }
}

[Serializable]
public class ProductInfo
{
    public string productId;
    public int amount;
    public double startTime;
}

[Serializable]
public class Cost
{
    [Overridable]
    public List<ProductAmount> mainCost;

    [Overridable]
    public ProductAmount alternateCost;
}

[Serializable]
public class ProductData
{
    public ProductAsset product;
    public int quantity;
    public float productionTime;
    public Cost cost;
    public ProductAmount alternateCost;
    public ProductAmount skipCost;
}
