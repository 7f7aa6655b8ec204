using System.Collections;
using UnityEngine;
using MelmeVio.User;

/// <summary>
/// Sends requests and runs their callbacks from its own coroutines, on the main thread. It holds
/// the credentials the requests are signed with. A failed request goes to ErrorHandler.Handle
/// (its listeners and popups) before its own error callback runs.
/// </summary>
public class RequestManager : MonoBehaviour
{
    public int id;
    public string password;

    public void SetCredentials(Credentials _credentials)
    {
        id = _credentials.id;
        password = _credentials.password;
    }

    public bool HasCredentials()
    {
        return id > 0;
    }

    WifiConnectingWidget wifiWidget;

    public void MakeRequest(RequestBase _request)
    {
        StartCoroutine(CoMakeRequest(_request));
    }

    IEnumerator CoMakeRequest(RequestBase _request)
    {
        if (_request.showConnectingFeedback || _request.showWifiConnecting)
        {
            StartCoroutine(CoShowFeedback(_request));
        }
        yield return StartCoroutine(_request.Process());

        if (!_request.succeeded)
        {
            ErrorHandler.Handle(_request);
        }
        _request.OnRequestDone();
    }

    /// <summary>
    /// Shows the connection widget or the wifi icon once the request has waited their delay, and
    /// hides what it showed when the request is done.
    /// </summary>
    IEnumerator CoShowFeedback(RequestBase _request)
    {
        float waited = 0f;
        ConnectionWidget connectionWidget = null;
        bool wifiShown = false;
        while (!_request.isDone)
        {
            if (_request.showConnectingFeedback && connectionWidget == null && UIManager.Instance != null
                && waited >= SystemSettings.Instance.ConnectingFeedbackDelay)
            {
                connectionWidget = UIManager.Instance.connectionWidget;
                connectionWidget.Show(true);
            }
            if (_request.showWifiConnecting && !wifiShown && waited >= _request.wifiWidgetDelayInSeconds)
            {
                // Found once in the scene and kept, since a hidden widget can no longer be found.
                if (wifiWidget == null)
                {
                    wifiWidget = FindObjectOfType<WifiConnectingWidget>();
                }
                if (wifiWidget != null)
                {
                    wifiWidget.gameObject.SetActive(true);
                    wifiWidget.Show();
                    wifiShown = true;
                }
            }
            yield return null;
            waited += Time.unscaledDeltaTime;
        }
        if (connectionWidget != null)
        {
            connectionWidget.Show(false);
        }
        if (wifiShown && wifiWidget != null)
        {
            wifiWidget.gameObject.SetActive(false);
        }
    }
}
