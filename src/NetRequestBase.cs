using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using MelmeVio.Time;

/// <summary>
/// A request sent over HTTP to the game's server API (SystemSettings' server URL + "api/" + the
/// request's path), with Legal.HttpRequest's default headers (a signed-in player's calls carry
/// its signed X-authorization header); the Date header of every answer syncs ServerTime.
/// </summary>
public abstract class NetRequestBase : RequestBase
{
    /// <summary>
    /// The path under api/, e.g. "cards"; GetPath may add ids taken from the Init data.
    /// </summary>
    protected string apiName;

    protected NetRequestBase(RequestManager _manager, string _apiName) : base(_manager)
    {
        apiName = _apiName;
    }

    protected virtual string GetPath()
    {
        return apiName;
    }

    /// <summary>
    /// The body: a string as it is, a helper object as JsonUtility JSON; nothing without data or
    /// for an id (which goes into the path).
    /// </summary>
    protected virtual string GetPayload()
    {
        if (data == null || data.GetType().IsPrimitive)
        {
            return string.Empty;
        }
        return data is string ? (string)data : JsonUtility.ToJson(data);
    }

    public string GetUrl()
    {
        return SystemSettings.Instance.GetServerURL() + GetPath();
    }

    public override IEnumerator Process()
    {
        UnityWebRequest webRequest = new UnityWebRequest(GetUrl(), method.ToString().ToUpper());
        Legal.HttpRequest defaults = new Legal.HttpRequest();
        defaults.AddDefaultHeaders();
        foreach (KeyValuePair<string, string> header in defaults.headers)
        {
            // An unset device field sends no header, as in Legal.HttpRequest.
            if (!string.IsNullOrEmpty(header.Value))
            {
                webRequest.SetRequestHeader(header.Key, header.Value);
            }
        }
        string payload = GetPayload();
        if (method != MethodEnum.get && payload.Length > 0)
        {
            webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(payload));
            webRequest.uploadHandler.contentType = "application/json";
        }
        webRequest.downloadHandler = new DownloadHandlerBuffer();

        yield return webRequest.SendWebRequest();

        responseCode = webRequest.responseCode;
        responsePayload = webRequest.downloadHandler.text ?? string.Empty;
        string serverTime = webRequest.GetResponseHeader("Date");
        if (serverTime != null)
        {
            ServerTime.Instance.SyncWithServerTime(serverTime);
        }
        // A 203 is the server's own error report; its payload says what happened.
        succeeded = !webRequest.isNetworkError && !webRequest.isHttpError && responseCode != 203;
        if (!succeeded)
        {
            Debug.LogWarning("Request failed: " + method + " " + GetUrl() + " -> " + responseCode + " " + webRequest.error + "\n" + responsePayload);
        }
        isDone = true;
    }

    /// <summary>
    /// A fresh Base64 nonce for each signed call.
    /// </summary>
    public static string UniqueNonce()
    {
        return Util.EncodeBase64(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N")));
    }
}
