using System;
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;
using MelmeVio.User;

/// <summary>
/// Scene singleton for shop actions outside the shop lists: claiming a daily deal and the time of
/// the next free box.
/// </summary>
public class ShopManager : GenericComponent, IManager
{
    private static ShopManager ms_instance;
    public static ShopManager Instance { get { return ms_instance; } }

    [NonSerialized]
    public DateTime nextFreeBoxDate = DateTime.MinValue;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        if (ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
    }

    public void OnPostInit()
    {
    }

    /// <summary>
    /// Claims the deal on the server; the answer is the claimed deal, whose reward is granted and
    /// whose cost (if any) is paid. onClaimed gets whether it worked.
    /// </summary>
    public void ClaimDeal(int dealId, Action<bool> onClaimed)
    {
        RequestDailyDeals request = new RequestDailyDeals(RequestManagerPlayer.Instance);
        request.Init(RequestBase.MethodEnum.put, dealId);
        request.SetCallbacks((RequestBase r) =>
        {
            Deal deal = JsonUtility.FromJson<Deal>(r.GetResponsePayload());
            Inventory inventory = User.Instance.GetInventory;
            bool paid = deal.costs.type == ServerRewardType.Unknown || inventory.RemoveReward((Reward)deal.costs);
            if (paid)
            {
                inventory.GiveRewards(new List<Reward> { (Reward)deal.reward });
            }
            onClaimed(paid);
        },
        (RequestBase r) => onClaimed(false));
        RequestManagerPlayer.Instance.MakeRequest(request);
    }
}
