// Stands in for the GaltanoNativeIAP billing plugin (IAPManager): the store takes no payment, so every purchase answers failure; only a test's own call (TestAcceptPayments) makes purchases pay.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GaltanoNativeIAP
{
    /// <summary>A product the store sells, named by its store key.</summary>
    public interface IIAPProduct
    {
        string productKey { get; }
    }

    /// <summary>The store's price of a product, as text.</summary>
    [Serializable]
    public class IAPPrice
    {
        public string cost = string.Empty;
        public string displayCurrency = string.Empty;
    }

    /// <summary>(productId, gameSpecificData, errorDesc, errorCode); errorCode -1 means paid.</summary>
    [Serializable]
    public class BuyProductEvent : UnityEvent<string, string, string, int> { }

    public class IAPUser
    {
        public BuyProductEvent onBuyProduct = new BuyProductEvent();
    }

    public class IAPManager : MonoBehaviour
    {
        public const int ErrorCodePaid = -1;
        public const int ErrorCodeBillingUnavailable = 3;

        static IAPManager ms_instance;
        static bool ms_testAcceptPayments;

        public static IAPManager Instance
        {
            get
            {
                if (ms_instance == null)
                {
                    GameObject go = new GameObject("IAPManager");
                    DontDestroyOnLoad(go);
                    ms_instance = go.AddComponent<IAPManager>();
                }
                return ms_instance;
            }
        }

        /// <summary>For tests only: makes the following purchases pay (true) or fail again (false).</summary>
        public static void TestAcceptPayments(bool accept) { ms_testAcceptPayments = accept; }

        static readonly Dictionary<string, IAPPrice> ms_testPrices = new Dictionary<string, IAPPrice>();

        /// <summary>For tests only: the store's price of a product key from now on (null cost: none again).</summary>
        public static void TestSetPrice(string productKey, string cost, string displayCurrency)
        {
            ms_testPrices[productKey] = new IAPPrice { cost = cost ?? string.Empty, displayCurrency = displayCurrency ?? string.Empty };
        }

        public IAPUser m_user = new IAPUser();

        /// <summary>Product keys asked for, in order.</summary>
        public readonly List<string> purchaseRequests = new List<string>();

        /// <summary>The store has no price list to give: the price comes back empty unless a test set one.</summary>
        public IAPPrice GetPrice(IIAPProduct product)
        {
            IAPPrice price;
            return ms_testPrices.TryGetValue(product.productKey, out price) ? new IAPPrice { cost = price.cost, displayCurrency = price.displayCurrency } : new IAPPrice();
        }

        /// <summary>The store answers on the next frame, as a real one answers later.</summary>
        public void BuyProduct(IIAPProduct product)
        {
            purchaseRequests.Add(product.productKey);
            StartCoroutine(CoAnswer(product.productKey, ms_testAcceptPayments));
        }

        IEnumerator CoAnswer(string productKey, bool paid)
        {
            yield return null;
            if (paid)
                m_user.onBuyProduct.Invoke(productKey, string.Empty, string.Empty, ErrorCodePaid);
            else
                m_user.onBuyProduct.Invoke(productKey, string.Empty, "Billing unavailable", ErrorCodeBillingUnavailable);
        }
    }
}
