using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A call to the game's server. Init sets the method and the data the call is built from,
/// SetCallbacks the delegates; RequestManager.MakeRequest runs Process as a coroutine, so the
/// callbacks run on the main thread in a later frame, never during MakeRequest.
/// </summary>
public abstract class RequestBase
{
    public enum MethodEnum
    {
        get,
        post,
        put,
        create,
        delete,
        patch
    };

    public delegate void RequestCompletionDelegate(RequestBase request);

    protected RequestManager manager;

    public MethodEnum method = MethodEnum.get;
    /// <summary>
    /// What Init was given: an id, an asset or a helper the request turns into its path and body.
    /// </summary>
    protected object data;

    /// <summary>
    /// While the call is pending the manager shows the connection widget (after the game
    /// setting's delay) or the wifi icon (after wifiWidgetDelayInSeconds).
    /// </summary>
    public bool showConnectingFeedback = false;
    public bool showWifiConnecting = false;
    public float wifiWidgetDelayInSeconds = 1f;

    private RequestCompletionDelegate onSuccessDelegate;
    private RequestCompletionDelegate onErrorDelegate;

    protected long responseCode;
    protected string responsePayload = string.Empty;
    /// <summary>
    /// Set by Process: false for a network error, an HTTP error or a 203 (an error the server
    /// explains in its payload).
    /// </summary>
    public bool succeeded { get; protected set; }
    public bool isDone { get; protected set; }

    public RequestBase(RequestManager _manager)
    {
        manager = _manager;
    }

    public virtual void Init(MethodEnum _method, object _data = null)
    {
        method = _method;
        data = _data;
    }

    public void SetCallbacks(RequestCompletionDelegate _onSuccess, RequestCompletionDelegate _onError = null)
    {
        onSuccessDelegate = _onSuccess;
        onErrorDelegate = _onError;
    }

    public void SetCallbacks(RequestCompletionDelegate _onSuccess, Action _onError)
    {
        SetCallbacks(_onSuccess, _onError == null ? null : (r => _onError()));
    }

    public long GetResponseCode()
    {
        return responseCode;
    }

    public string GetResponsePayload()
    {
        return responsePayload;
    }

    /// <summary>
    /// Sends the call and waits for its answer; ends with isDone set.
    /// </summary>
    public abstract IEnumerator Process();

    /// <summary>
    /// Called by the manager once Process has ended.
    /// </summary>
    public void OnRequestDone()
    {
        RequestCompletionDelegate callback = succeeded ? onSuccessDelegate : onErrorDelegate;
        if (callback != null)
        {
            callback(this);
        }
    }
}
