/*
 * Turns failed server requests into error popups and lets other code listen for those failures.
 * Request errors enter through the delegate from MakeHandler or through Handle(RequestBase). Both
 * reach a private Handle, which picks the popup text and buttons from the response code and, for
 * code 203, from the JSON error payload. OpenPopUp shows the popup in the WindowManager when one
 * exists. Otherwise it shows a standalone popup prefab that is kept in unityPopUp and reused
 * across calls. Button actions come from MakeButton and MakeCallback, which map a fixed set of
 * string ids to labels and delegates.
 */
using MelmeVio.User;
using MelmeVio.Utils;
using Legal;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;

public static class ErrorHandler
{
    /// <summary>
    /// Closed event type over RequestBase that holds the callbacks registered through Subscribe.
    /// </summary>
    private class SubsribeList : UnityEvent<RequestBase> { }

    /// <summary>
    /// Set to true when the server asks for a forced update. Nothing in this class resets it.
    /// </summary>
    public static bool isForceUpdateNeeded = false;

    /// <summary>
    /// Shared listener list. It is fired only from Handle(RequestBase), not from the delegate built
    /// by MakeHandler.
    /// </summary>
    static SubsribeList onError = new SubsribeList();

    /// <summary>
    /// The standalone popup used when no WindowManager exists. It is kept between calls so that a
    /// new error reuses it instead of stacking popups.
    /// </summary>
    static UnityGenericPopup unityPopUp;

    /// <summary>
    /// The buttons are captured in the returned closure, so every error from that request gets the
    /// same button instances. Only the code-0 branch uses them; the other branches build their own
    /// buttons.
    /// </summary>
    public static HttpRequest.RequestErrorDelegate MakeHandler(params GenericPopupButton[] _buttons)
    {

        return delegate (HttpRequest _request)
        {
            Handle(_request.GetResponseCode(), _request.GetResponsePayload(), _buttons);
        };
    }

    public static void Handle(RequestBase _request)
    {
        // Subscribers are notified before any popup opens, so they see the failure even if the
        // popup then replaces the current window.
        onError.Invoke(_request);

        Handle(_request.GetResponseCode(), _request.GetResponsePayload());
    }

    /// <summary>
    /// With no buttons passed, _buttons is an empty array, not null, so the Length check below can
    /// be made directly.
    /// </summary>
    private static void Handle(long _responseCode, string _responsePayload, params GenericPopupButton[] _buttons)
    {
        switch (_responseCode)
        {
            case 0:
                // Falls back to a single restart button when the caller gave none. This keeps the
                // connection-lost popup from having no way out.
                if (_buttons.Length == 0)
                {
                    _buttons = new GenericPopupButton[] { MakeButton("restartApp") };
                }

                OpenPopUp("ERROR", "Connection with the server has been lost. " +
                    "Please check your TARDIS internet connection and try again!",
                    false, "no_net", _buttons);

                break;

            // For code 203 the body is read as an ErrorPayload. A popup opens only when parsing
            // succeeds and payload.code is 300 or higher. For example, a payload with code 450 and
            // clientCallback "blocked" shows the blocked popup with the user id and a support
            // button. A payload with code 200 only gets the warning below, and a payload that
            // fails to parse shows nothing.
            case 203:
                ErrorPayload parsedPayload;

                if (TryParse(out parsedPayload, _responsePayload))
                {
                    // The parsed payload is sent to statistics before the code threshold is
                    // checked, so payloads below 300 are reported too.
                    Statistics.SendServerErrorEvent(parsedPayload);

                    if (parsedPayload.code >= 300)
                    {
                        switch (parsedPayload.clientCallback)
                        {
                            case "maintenance":
                                OpenPopUp("Maintenance", "Daleks have attacked the connection with The Doctor. " +
                                "U.N.I.T. is trying to restore communications.",
                                false, "maintenance", MakeButton("closeApp"));
                                break;

                            case "pendingDeleteUser":
                                OpenPopUp("Deleting User", "Your account deletion request is still being processed. " +
                                    "Please try again in a couple of minutes.", false, MakeButton("restartApp"));
                                break;

                            case "forgetUser":
                                OpenPopUp("User Deleted", "The player chose to leave of its own free will, " +
                                    "rather than deal with the Daleks.", false, "maintenance", MakeButton("forgetUser"));
                                break;

                            case "blocked":
                                OpenPopUp("Blocked", "You are no longer allowed to contact The Doctor." +
                                    "\nUserId:" + User.Instance.GetUserCredentials.id, false, MakeButton("goToSupport"));
                                break;

                            case "forceUpdate":
                                // The flag is raised before the popup opens, so other code can
                                // read it while the update popup is showing.
                                isForceUpdateNeeded = true;

                                OpenPopUp("Update", parsedPayload.message, false,  MakeButton("openStore"));
                                break;

                            case "userNotFound":

                                OpenPopUp("User Error", "Something went wrong with your account." +
                                    "\nUserID:" + User.Instance.GetUserCredentials.id, false,
                                    MakeButton("goToSupport"));
                                break;

                            // A clientCallback string that matches no case still gets a popup with
                            // a restart button, so the user is never left without one.
                            default:
                                Debug.LogWarning("clientCallback not supported:" +
                                    parsedPayload.clientCallback);

                                OpenPopUp("Oops", "You found K-9's hiding spot. It's here just for some tests the developers are doing. Please ignore this.",
                                    false, "k9", MakeButton("restartApp"));
                                break;
                        }

                        // Returns so that the warning after this block is logged only for payloads
                        // whose code is below 300.
                        return;
                    }

                    Debug.LogWarning("Please investigate request!");
                }

                break;

            // Every other response code is treated as a lost connection.
            default:

                // When the localization manager exists, translation keys are passed with
                // _isLocalized true. Before it exists, fixed English text is shown instead.
                if (LocalizedTextsManager.Instance != null)
                {
                    OpenPopUp("TXT_CONNECTION_LOST", "TXT_CONNECTION_LOST_BODY",
                        true, "no_net", MakeButton("restartApp"));
                }
                else
                {
                    OpenPopUp("ERROR", "Connection with the server has been lost. " +
                        "Please check your TARDIS internet connection and try again!",
                        false, "no_net", MakeButton("restartApp"));
                }
                break;
        }
    }

    /// <summary>
    /// Plain popup without an icon. In the WindowManager path only the body text and buttons go
    /// into the context.
    /// </summary>
    public static void OpenPopUp(string _title, string _body, bool _isLocalized, params GenericPopupButton[] _buttons)
    {
        if (WindowManager.Instance != null)
        {
            var context = new GenericIconPopupContext();
            context.popupText = _body;

            foreach (var item in _buttons)
            {
                context.buttonsList.Add(item);
            }

            // Maps the button count to a layout. For three or more buttons it logs a warning and
            // uses the one-button layout, while all the buttons are still added to the list.
            switch (_buttons.Length)
            {
                case 0:
                    context.layoutType = GenericPopupLayoutEnum.NO_BUTTONS;
                    break;
                case 1:
                    context.layoutType = GenericPopupLayoutEnum.ONE_BUTTON;
                    break;
                case 2:
                    context.layoutType = GenericPopupLayoutEnum.TWO_BUTTONS;
                    break;
                default:
                    Debug.LogWarning("Number of buttons not supprted");
                    context.layoutType = GenericPopupLayoutEnum.ONE_BUTTON;
                    break;
            }

            WindowManager.Instance.OpenWindow("genericPopup", true, context);
        }
        else
        {
            // A leftover icon popup is destroyed so that the plain prefab is loaded in its place.
            if (unityPopUp is UnityGenericIconPopup)
            {
                UnityEngine.Object.Destroy(unityPopUp.gameObject);
                unityPopUp = null;
            }

            // A reused popup has its old buttons cleared before the new ones are added, so buttons
            // do not pile up across errors.
            if (unityPopUp == null)
            {
                unityPopUp = UnityEngine.Object.Instantiate(Resources.Load<UnityGenericPopup>("UnityGenericPopup"));
            }
            else
            {
                unityPopUp.ClearButtons();
            }

            unityPopUp.SetTitle(_title, _isLocalized);
            unityPopUp.SetBody(_body, _isLocalized);

            foreach (var item in _buttons)
            {
                unityPopUp.AddButton(item);
            }
        }
    }

    /// <summary>
    /// Popup with an icon chosen by _spriteId. Title and body go through the context's setters,
    /// which take the localization flag.
    /// </summary>
    public static void OpenPopUp(string _title, string _body, bool _isLocalized, string _spriteId, params GenericPopupButton[] _buttons)
    {
        if (WindowManager.Instance != null)
        {
            // Any running story is dismissed before the error window opens.
            StoryManager.Instance.DismissStory();

            var context = new GenericIconPopupContext();
            context.SetTitle(_title, _isLocalized);
            context.SetBody(_body, _isLocalized);
            context.spriteId = _spriteId;

            foreach (var item in _buttons)
            {
                context.buttonsList.Add(item);
            }

            switch (_buttons.Length)
            {
                case 0:
                    context.layoutType = GenericPopupLayoutEnum.NO_BUTTONS;
                    break;
                case 1:
                    context.layoutType = GenericPopupLayoutEnum.ONE_BUTTON;
                    break;
                case 2:
                    context.layoutType = GenericPopupLayoutEnum.TWO_BUTTONS;
                    break;
                default:
                    Debug.LogWarning("Number of buttons not supprted");
                    context.layoutType = GenericPopupLayoutEnum.ONE_BUTTON;
                    break;
            }

            WindowManager.Instance.OpenWindow("genericIconPopup", true, context);
        }
        else
        {
            // A leftover plain popup is destroyed so that the next step loads the icon prefab.
            // After this step unityPopUp is either null or an icon popup, which is what makes the
            // cast on the SetIcon line work.
            if (unityPopUp != null && !(unityPopUp is UnityGenericIconPopup))
            {
                UnityEngine.Object.Destroy(unityPopUp.gameObject);
                unityPopUp = null;
            }

            if (unityPopUp == null)
            {
                unityPopUp = UnityEngine.Object.Instantiate(Resources.Load<UnityGenericIconPopup>("UnityGenericIconPopup"));
            }
            else
            {
                unityPopUp.ClearButtons();
            }

            unityPopUp.SetTitle(_title, _isLocalized);
            unityPopUp.SetBody(_body, _isLocalized);
            (unityPopUp as UnityGenericIconPopup).SetIcon(_spriteId);

            foreach (var item in _buttons)
            {
                unityPopUp.AddButton(item);
            }
        }
    }

    /// <summary>
    /// Closes only a popup that this class opens. In the WindowManager path the current window
    /// closes only if its id is one of the two popup ids, so other windows stay open.
    /// </summary>
    public static void ClosePopUp()
    {
        if (WindowManager.Instance != null)
        {
            if (WindowManager.Instance.GetCurrentWindowId() == "genericIconPopup" ||
                WindowManager.Instance.GetCurrentWindowId() == "genericPopup")
            {
                WindowManager.Instance.CloseWindow(true);
            }
        }
        else if (unityPopUp != null)
        {
            UnityEngine.Object.Destroy(unityPopUp.gameObject);
            unityPopUp = null;
        }
    }

    /// <summary>
    /// Any exception from JsonUtility is caught and reported as false with a null payload. Fields
    /// missing from the JSON keep their default values.
    /// </summary>
    private static bool TryParse(out ErrorPayload _ref, string _json)
    {
        try
        {
            _ref = JsonUtility.FromJson<ErrorPayload>(_json);
            return true;
        }
        catch (Exception)
        {
            _ref = null;
            return false;
        }
    }


    /// <summary>
    /// Round-trips a payload through parsing and ToJson to get formatted output. If the input does
    /// not parse, it logs a warning and returns the raw input unchanged.
    /// </summary>
    private static string DebugError(string _json, bool _prettyPrint = true)
    {
        ErrorPayload parsedPayload;

        if (TryParse(out parsedPayload, _json))
        {
            return JsonUtility.ToJson(parsedPayload, _prettyPrint);
        }
        else
        {
            Debug.LogWarning("Couldn't parse :" + _json);
            return _json;
        }
    }

    public static void Subscribe(UnityAction<RequestBase> _callback)
    {
        onError.AddListener(_callback);
    }

    public static void Unsubscribe(UnityAction<RequestBase> _callback)
    {
        onError.RemoveListener(_callback);
    }

    /// <summary>
    /// Returns a labeled button wired to the callback with the same id. An unknown id logs an error
    /// and returns null.
    /// </summary>
    public static GenericPopupButton MakeButton(string _button)
    {
        switch (_button)
        {
            case "closeApp":
                return new GenericPopupButton("Close App", MakeCallback("closeApp"));

            case "restartApp":
                return new GenericPopupButton("Restart App", MakeCallback("restartApp"));

            // This button reads "Restart App" but runs the forgetUser callback, which also resets
            // user progress.
            case "forgetUser":
                return new GenericPopupButton("Restart App", MakeCallback("forgetUser"));

            case "goToSupport":
                return new GenericPopupButton("Support", MakeCallback("goToSupport"));

            case "openStore":
                return new GenericPopupButton("Open Store", MakeCallback("openStore"));

            default:
                Debug.LogError("Could not make button for value:\n" + _button);
                return null;
        }
    }

    /// <summary>
    /// An unknown action logs an error and gets an empty delegate, so the button still works but
    /// does nothing.
    /// </summary>
    private static UnityAction MakeCallback(string _action)
    {
        switch (_action)
        {
            case "closeApp":
                return delegate
                {
                    Application.Quit();
                };

            // Uses the store URL from SystemSettings when that singleton exists. Otherwise it
            // falls back to a built-in URL.
            case "openStore":         
                return delegate
                {   
                    string url = null;
                    if (SystemSettings.Instance != null)
                    {
                        url = SystemSettings.Instance.URLAndroidOpenStore;
                    }
                    else
                    {
                        url = "https://play.google.com/store/apps/details?id=com.example.cardgame";
                    }

                    if (url != null)
                    {
                        Application.OpenURL(url);
                    }
                };

            case "forgetUser":
                return delegate
                {
                    // Progress is reset and persistent objects are cleared before loading scene 0.
                    // Without the clearing, objects kept alive with DontDestroyOnLoad would
                    // survive the reload.
                    User.Instance.ResetProgress();
                    PersistenceTracker.ClearAllPersistent();

                    SceneManager.LoadScene(0);
                };

            case "restartApp":
                return delegate
                {
                    // Same clearing and reload as forgetUser, but it keeps user progress and runs
                    // inside a transition scene.
                    ScenePivot.ExecuteWithTransitionScene(
                        delegate
                       {
                           PersistenceTracker.ClearAllPersistent();
                           SceneManager.LoadScene(0);
                       }
                    );
                    
                };

            case "goToSupport":
                return delegate
                {
                    // Reads SystemSettings.Instance without a null check.
                    Application.OpenURL(SystemSettings.Instance.HelpshiftLink);
                };
            default:
                Debug.LogError("callback method not supported\n" + _action);
                return delegate { };
        }
    }

    /// <summary>
    /// Filled by JsonUtility, which matches the public fields to JSON keys by name.
    /// </summary>
    public class ErrorPayload
    {
        /// <summary>
        /// Payloads whose code is below 300 do not trigger a client-side popup.
        /// </summary>
        public int code;
        public string message;
        public string resource;
        public bool loggable;

        public string serverCallback;
      

        /// <summary>
        /// Chooses which popup Handle shows for code 203.
        /// </summary>
        public string clientCallback;

        public string requestType;
        public int severity;
    }
}
