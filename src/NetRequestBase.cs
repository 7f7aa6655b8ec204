using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using MelmeVio.Encoding;
using MelmeVio.Time;

/// <summary>
/// A request sent over HTTP to the game's server API (SystemSettings' server URL + "api/" + the
/// request's path). A signed-in player's calls carry the X-authorization header, signed as
/// Legal.HttpRequest signs; the Date header of every answer syncs ServerTime.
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
        foreach (KeyValuePair<string, string> header in GetHeaders())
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

    List<KeyValuePair<string, string>> GetHeaders()
    {
        List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        // Only a player with a positive id signs its calls.
        if (manager.HasCredentials())
        {
            headers.Add(new KeyValuePair<string, string>("X-authorization", GetWsseHeader()));
        }
        headers.Add(new KeyValuePair<string, string>("Content-Type", "application/json"));
        headers.Add(new KeyValuePair<string, string>("Accept", "application/json"));
        headers.Add(new KeyValuePair<string, string>("x-app-name", Application.productName));
        headers.Add(new KeyValuePair<string, string>("x-app-version", Application.version));
        headers.Add(new KeyValuePair<string, string>("x-os-type", "android"));
        headers.Add(new KeyValuePair<string, string>("x-platform-type", CollectInfo.Platform));
        headers.Add(new KeyValuePair<string, string>("x-country-code", CollectInfo.CountryCode));
        headers.Add(new KeyValuePair<string, string>("x-device-type", CollectInfo.DeviceType));
        headers.Add(new KeyValuePair<string, string>("x-sys-version", CollectInfo.OperatingSystemVersion));
        return headers;
    }

    string GetWsseHeader()
    {
        string nonce = UniqueNonce();
        long timestamp = TimeManager.EpochTime;
        return "UsernameToken User=\"" + manager.id + "\", PasswordDigest=\"" + ComputePasswordDigest(nonce, manager.password, timestamp) + "\", Nonce=\"" + nonce + "\", Created=\"" + timestamp + "\"";
    }

    /// <summary>
    /// The secret is one 32-byte part of SystemSettings.version, picked by the timestamp, and
    /// enters the digest in its undecoded form.
    /// </summary>
    static string ComputePasswordDigest(string nonce, string password, long timestamp)
    {
        byte[] version = SystemSettings.Instance.version;
        ECString secret = new ECString();
        secret.value = new byte[32];
        Array.Copy(version, (int)(timestamp % (version.Length / 32)) * 32, secret.value, 0, 32);
        string concat = Util.DecodeBase64S(nonce) + timestamp + password + (string)secret;
        return Util.EncodeBase64(Util.Sha1Sum(concat));
    }

    /// <summary>
    /// A fresh Base64 nonce for each signed call.
    /// </summary>
    public static string UniqueNonce()
    {
        return Util.EncodeBase64(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N")));
    }
}
