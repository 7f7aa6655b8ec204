using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.Data;

/// <summary>
/// The player's daily deals: GET lists today's deals and keeps them in CachedInfo, PUT of a deal
/// id claims it and answers with the claimed Deal (api/user/daily_deals[/{id}]).
/// </summary>
public class RequestDailyDeals : NetRequestBase
{
    [Serializable]
    public class Info
    {
        public List<Deal> collection = new List<Deal>();
    }

    /// <summary>
    /// The deals of the last successful GET; empty before one.
    /// </summary>
    public static Info CachedInfo = new Info();

    public RequestDailyDeals(RequestManager _manager) : base(_manager, "user/daily_deals")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + data : apiName;
    }

    public override IEnumerator Process()
    {
        IEnumerator process = base.Process();
        while (process.MoveNext())
        {
            yield return process.Current;
        }
        if (succeeded && method == MethodEnum.get)
        {
            // The server sends a bare array; JsonUtility needs it under the collection field.
            Info info = new Info();
            JsonUtility.FromJsonOverwrite("{\"collection\": " + responsePayload + "}", info);
            CachedInfo = info;
        }
    }
}
