/*
 * Runs a startup consent screen before the main scene loads. CoLoadData waits for the static
 * preload flag to leave WAITING, then fetches the legal documents. OnReceiveData either loads the
 * game at once when the list is empty, or shows the documents one by one through SetData and
 * OnPlay. After the last document, the agreement coroutine makes sure user credentials exist and
 * posts the accepted provider versions. On success it sets bMustContinue, so Update loads the
 * scene on a later frame. tempHelper holds the fetched list, crtData the shown index, and
 * currentRequestDelegate the step that Retry reruns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelmeVio.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Legal
{
    [ExecuteInEditMode]
    public class LegalManager : MonoBehaviour
    {
        /// <summary>
        /// Maps the device language to the locale tag that RequestsDataAsset.RequestData
        /// substitutes for {locale} in request URLs; languages missing from this table fall back to
        /// en-US there.
        /// </summary>
        public static readonly Dictionary<SystemLanguage, string> CountryCodes = new Dictionary<SystemLanguage, string>{
            {SystemLanguage.Afrikaans, "af-ZA"},
            {SystemLanguage.Arabic, "ar-SA"},
            {SystemLanguage.Basque, "eu-ES"},
            {SystemLanguage.Belarusian, "be-BY"},
            {SystemLanguage.Bulgarian, "bg-BG"},
            {SystemLanguage.Catalan, "ca-ES"},
            {SystemLanguage.Chinese, "zh-CN"},
            {SystemLanguage.Czech, "cs-CZ"},
            {SystemLanguage.Danish, "da-DK"},
            {SystemLanguage.Dutch, "nl-NL"},
            {SystemLanguage.English, "en-US"},
            {SystemLanguage.Estonian, "et-EE"},
            {SystemLanguage.Faroese, "fo-FO"},
            {SystemLanguage.Finnish, "fi-FI"},
            {SystemLanguage.French, "fr-FR"},
            {SystemLanguage.German, "de-DE"},
            {SystemLanguage.Greek, "el-GR"},
            {SystemLanguage.Hebrew, "he-IL"},
            {SystemLanguage.Hungarian, "hu-HU"},
            {SystemLanguage.Icelandic, "is-IS"},
            {SystemLanguage.Indonesian, "id-ID"},
            {SystemLanguage.Italian, "it-IT"},
            {SystemLanguage.Japanese, "ja-JP"},
            {SystemLanguage.Korean, "ko-KR"},
            {SystemLanguage.Latvian, "lv-LV"},
            {SystemLanguage.Lithuanian, "lt-LT"},
            {SystemLanguage.Norwegian, "no-NO"},
            {SystemLanguage.Polish, "pl-PL"},
            {SystemLanguage.Portuguese, "pt-PT"},
            {SystemLanguage.Romanian, "ro-RO"},
            {SystemLanguage.Russian, "ru-RU"},
            {SystemLanguage.SerboCroatian, "sr-RS"},
            {SystemLanguage.Slovak, "sk-SK"},
            {SystemLanguage.Slovenian, "sl-SI"},
            {SystemLanguage.Spanish, "es-ES"},
            {SystemLanguage.Swedish, "sv-SE"},
            {SystemLanguage.Thai, "th-TH"},
            {SystemLanguage.Turkish, "tr-TR"},
            {SystemLanguage.Ukrainian, "uk-UA"},
            {SystemLanguage.Vietnamese, "vi-VN"},
            {SystemLanguage.Unknown, "zz-US"}
        };

        #region Variables
        [Header("Debug")]
        public bool startDebugMode = true;
        public GameObject analyticsManagerPrefab;
        public UnityEngine.Object mainGameScene;
        public string mainGameSceneName;
        public float splashScreenDuration = 2.0f;
        public RequestsDataAsset requestSet;
        public RectTransform legalPanel;
        public RectTransform logoPanel;
        public Scrollbar eulaScrollbar;
        public Text eulaText;
        public Text checkText;
        public HyperText agreeText;
        public Toggle eulaAgreeToggle;
        public List<Text> playTextList;
        public Text httpDebugText;
        public GameObject errorPanel;
        public Text errorText;
        public WebView.WebViewControl webViewControl;

        /// <summary>
        /// useWebView only forwards to useEmbeddedWebView, and targetUrl has no getter: assigning
        /// it opens the address through OnNavigate instead of storing it.
        /// </summary>
        public bool useWebView { get { return useEmbeddedWebView; } set { useEmbeddedWebView = value; } }
        public string targetUrl { set { OnNavigate(value); } }

        public bool useEmbeddedWebView;
        private GetEulaHelper tempHelper;
        public TextAsset offlineFile;
        public Text loadingGameText;
        public Toggle httpDebugToggle;
        public ScrollRect httpDebugScrollView;

        [Space]
        public GetEulaHelper debugHelper;

        public Button continueButton;
        public Button dummyButton;
        public RectTransform checkMark;
        public PadCollectorUnityComponent padRoundEdges;

        private RequestDelegate currentRequestDelegate;

        private static LegalManager ms_instance = null;
        public static LegalManager Instance { get { return ms_instance; } }

        /// <summary>
        /// Static, so the value outlives this instance; Awake resets it to WAITING, and CoLoadData
        /// keeps polling until it is set through the public setter to PASSED or FAILED.
        /// </summary>
        private static LegalStartCheck hasPassedPreload = LegalStartCheck.WAITING;
        public static LegalStartCheck HasPassedPreload { get { return hasPassedPreload; } set { hasPassedPreload = value; } }

        /// <summary>
        /// PlayerPrefs key for the launch counter that Start increments.
        /// </summary>
        public const string NR_TIMES_STARTED = "nrTimesStarted";
        /// <summary>
        /// Set by LoadGame and consumed by Update, so the scene load runs from the frame loop
        /// rather than inside the request callback that triggered it.
        /// </summary>
        private bool bMustContinue;
        /// <summary>
        /// Index of the document currently shown; it stays -1 until SetData first succeeds, and
        /// OnPlay advances it.
        /// </summary>
        private int crtData = -1;

        [Serializable]
        public class GetEulaHelper
        {
            /// <summary>
            /// Filled by JsonUtility, so the JSON must be an object with a collection field;
            /// OnGetEulaDelegate wraps the raw server array to fit this shape.
            /// </summary>
            public List<LegalData> collection;

            public string SaveToString()
            {
                string json = JsonUtility.ToJson(this);
                return json;
            }

            public string LoadFromString(string json)
            {
                // FromJsonOverwrite only replaces the fields present in the JSON; the input string
                // is returned unchanged.
                JsonUtility.FromJsonOverwrite(json, this);
                return json;
            }
        }

        /// <summary>
        /// Field names must match the server's JSON keys exactly, because JsonUtility maps by name;
        /// provider and version are what GetAcceptPayload sends back on agreement.
        /// </summary>
        [Serializable]
        public class LegalData
        {
            public int id;
            public string game;
            public string provider;
            public string locale;
            public string platform;
            public string version;
            [TextArea]
            public string consent_text;
            public string agree_caption_text;
            [TextArea]
            public string user_acknowledge_text;
            public string playnow_button_text;
            public string link_eula;
            public string link_privacy;
            public string created_at;
            public string updated_at;
        }

        [Serializable]
        public class RequestData
        {
            public HttpRequest.MethodEnum method;
            public string url;
        }

        public enum LegalStartCheck
        {
            WAITING = 0,
            PASSED = 1,
            FAILED = 2,
        }

        public delegate void RequestDelegate();

        #endregion
        #region EventHandlers
        private void Awake()
        {
            // Resetting the static flag here makes each newly awakened manager wait for a fresh
            // preload result, and the latest one becomes Instance.
            HasPassedPreload = LegalStartCheck.WAITING;
            ms_instance = this;
        }
        private void Start()
        {
            SystemSettings.SetTargetFPS();
            if (padRoundEdges != null)
            {
                padRoundEdges.Apply();
            }

            // The component also runs in edit mode, so the launch counter and the server request
            // are limited to play mode; for example, the stored count goes from 0 to 1 on the
            // first launch.
            if (Application.isPlaying)
            {
                PlayerPrefs.SetInt(NR_TIMES_STARTED, PlayerPrefs.GetInt(NR_TIMES_STARTED, 0) + 1);
                RequestNewData();
            }
        }

        private void InitAnalyticsManager()
        {
            if (analyticsManagerPrefab != null)
            {
                GameObject go = Instantiate(analyticsManagerPrefab);
                PersistenceTracker.MakePersistent(go);
                // OnInit runs before OnPostInit, and the launch event is only sent when a prefab
                // is assigned.
                ManagerComponent analyticsManager = go.GetComponent<ManagerComponent>();
                analyticsManager.OnInit();
                analyticsManager.OnPostInit();

                Statistics.SendEventAdjust(Statistics.AdjustEventType.AppLaunch);
            }
        }

        public void RequestNewData()
        {
            StartCoroutine(CoLoadData());
        }

        public IEnumerator CoLoadData()
        {
            // Polls every 0.2 s; on FAILED nothing is requested, and the logo panel stays up with
            // no game load.
            while (HasPassedPreload == LegalStartCheck.WAITING)
            {
                yield return new WaitForSeconds(0.2f);
            }

            if (HasPassedPreload == LegalStartCheck.PASSED)
            {
                // Recorded before the request, so Retry in the error popup reruns the whole load,
                // including the preload wait.
                currentRequestDelegate = RequestNewData;
                HttpRequest req = PrepareGetEulaRequest();
                req.SetCallbacks(OnGetEulaDelegate, ErrorHandler.MakeHandler(new GenericPopupButton("Retry", OnRetry)));
                req.ProcessRequest(this);
            }
            else
            {
                Debug.LogWarning("HasPassedPreload has returned with failure");
            }
        }

        public void OnGetEulaDelegate(HttpRequest request, long responseCode, string payload)
        {
            GetEulaHelper newHelper = new GetEulaHelper();
            // JsonUtility cannot parse a top-level array, so a payload like [{...},{...}] becomes
            // {"collection":[{...},{...}]} before it is deserialized.
            newHelper.LoadFromString("{\"collection\":" + payload + "}");
            OnReceiveData(newHelper);
        }

        public HttpRequest PrepareGetEulaRequest()
        {
            HttpRequest req = new HttpRequest();
            // Uses the authenticated endpoint only when the player already has credentials, and
            // the no-auth variant otherwise.
            RequestsDataAsset.RequestData requestData = RequestManagerPlayer.Instance.HasCredentials() ? requestSet.getEula : requestSet.getEulaNoAuth;

            req.Init(requestData.method, requestData.GetUrl(), string.Empty);
            return req;
        }
        public HttpRequest PrepareEulaRequest(RequestsDataAsset.RequestData requestData, string payload)
        {
            HttpRequest req = new HttpRequest();

            req.Init(requestData.method, requestData.GetUrl(), payload);
            return req;
        }

        private void SetData(GetEulaHelper helper, int iData)
        {
            // Out-of-range indexes are ignored, which leaves both the screen and crtData
            // unchanged.
            if (iData >= 0 && iData < helper.collection.Count)
            {
                // Each newly shown document starts unchecked and scrolled to the scrollbar's
                // value-1 end; the layout rebuilds let the check mark and button resize to the new
                // caption texts.
                eulaAgreeToggle.isOn = false;
                eulaText.text = helper.collection[iData].consent_text;
                checkText.text = helper.collection[iData].agree_caption_text;
                agreeText.text = helper.collection[iData].user_acknowledge_text;
                foreach (Text t in playTextList)
                {
                    t.text = helper.collection[iData].playnow_button_text;
                }
                eulaScrollbar.value = 1;

                crtData = iData;
                LayoutRebuilder.MarkLayoutForRebuild(checkMark);
                LayoutRebuilder.MarkLayoutForRebuild(continueButton.GetComponent<RectTransform>());
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
            // The scene loads here, on the frame after LoadGame sets the flag, and the flag is
            // then cleared.
            if (bMustContinue)
            {
                LoadGameImpl();
                bMustContinue = false;
            }
            // While not playing, the scene name is copied from the assigned scene object, so
            // LoadGameImpl still has a name to fall back on when that reference is empty.
            if (!Application.isPlaying && mainGameScene != null)
            {
                if (mainGameSceneName != mainGameScene.name)
                    mainGameSceneName = mainGameScene.name;
            }
        }

        public void OnReceiveData(GetEulaHelper newHelper)
        {
            tempHelper = newHelper;
            // An empty list leaves nothing to agree to, so the game loads without ever showing the
            // legal panel.
            if (tempHelper.collection.Count == 0)
            {
                LoadGame();
            }
            else
            {
                ActivateLegalScreen();
            }
        }

        public void OnRetry()
        {
            // Reruns whichever step last set currentRequestDelegate: the document load or the
            // agreement.
            ErrorHandler.ClosePopUp();
            if (currentRequestDelegate != null)
            {
                currentRequestDelegate();
            }
        }

        public void LoadGame()
        {
            // Analytics is created here only if no instance exists yet, since the agreement path
            // may already have created it.
            if (AnalyticsManager.Instance == null)
            {
                InitAnalyticsManager();
            }
            bMustContinue = true;
        }

        public void OnGetConfirmation(HttpRequest request, long responseCode, string payload)
        {
            // The response code and payload are not inspected; reaching this callback counts as
            // acceptance.
            LoadGame();

            Statistics.SendEventAdjust(Statistics.AdjustEventType.EULAAccepted);
            Onboarding.SendStartAndEndOnboardingEvent(10, "EULA Play button");
        }

        private string GetAcceptPayload()
        {
            // Builds a JSON object by concatenation that maps each provider to its version; for
            // example, two documents give { "a" : "1", "b" : "2" }, and an empty list gives "{
            // }".
            string str = "{ ";
            for (int i = 0; i < tempHelper.collection.Count; ++i)
            {
                if (i > 0)
                {
                    str += ", ";
                }
                str += "\"" + tempHelper.collection[i].provider + "\" : \"" + tempHelper.collection[i].version + "\"";
            }
            str += " }";
            return str;
        }

        private void SendUserInfo(string idfa, string aaid)
        {
            RequestUserSendInfo request = new RequestUserSendInfo(RequestManagerPlayer.Instance, idfa, aaid);
            // Both outcomes are only logged; nothing waits on this request.
            Action completed = new Action(()=>
            {
                Util.Log("Send Info => Success");
            });
            Action failed = new Action(()=>
            {
                Util.Log("Send Info => Error");
            });
            request.SetCallbacks((r) =>
            {
                completed();
            }, failed);
            RequestManagerPlayer.Instance.MakeRequest(request);

        }

        private void SendUserInfo()
        {
            // The ad ID arrives later through this callback and is passed as the second argument,
            // with the first left empty.
            com.adjust.sdk.Adjust.getGoogleAdId((idRead)=>
            {
                Util.Log("getGoogleAdId=|" + idRead + "|");
                SendUserInfo(string.Empty, idRead);

            });

        }

        IEnumerator CoCompleteAgreementWithAuth()
        {
            // The controls stay hidden for the whole agreement; a retry reruns this coroutine from
            // the top.
            continueButton.gameObject.SetActive(false);
            loadingGameText.gameObject.SetActive(true);
            eulaAgreeToggle.gameObject.SetActive(false);

            // A player without credentials gets a new user, and the coroutine polls for the
            // credentials every 0.2 s. Analytics setup and the login and new-player events happen
            // only on this path.
            if (RequestManagerPlayer.Instance.HasCredentials() == false)
            {
                RequestManagerPlayer.Instance.InitUser();
                while (RequestManagerPlayer.Instance.HasCredentials() == false)
                {
                    yield return new WaitForSeconds(0.2f);
                }

                if (AnalyticsManager.Instance == null)
                {
                    InitAnalyticsManager();
                }

                //send login event to adjust here
                Statistics.SendEventAdjust(Statistics.AdjustEventType.Login);
                Statistics.SendNewPlayerEvent();
            }

            SendUserInfo();

            // The accept request carries the provider-to-version payload and continues in
            // OnGetConfirmation on success.
            HttpRequest req = PrepareEulaRequest(requestSet.acceptEula, GetAcceptPayload());
            req.SetCallbacks(OnGetConfirmation, ErrorHandler.MakeHandler(new GenericPopupButton("Retry", OnRetry)));
            req.ProcessRequest(this);
        }
        public void OnCompleteAgreement()
        {
            currentRequestDelegate = OnCompleteAgreement;

            // With documents present, the agreement is posted to the server; with none, the game
            // loads directly.
            if (tempHelper.collection.Count > 0)
            {
                StartCoroutine(CoCompleteAgreementWithAuth());
            }
            else
            {
                LoadGame();
            }
        }

        public void LoadGameImpl()
        {
            continueButton.gameObject.SetActive(false);
            loadingGameText.gameObject.SetActive(true);

            // The scene object's name takes priority over mainGameSceneName; with neither set, the
            // loading text shows but no scene loads.
            if (mainGameScene != null)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(mainGameScene.name, UnityEngine.SceneManagement.LoadSceneMode.Single);
            }
            else if (!string.IsNullOrEmpty(mainGameSceneName))
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(mainGameSceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
            }
        }

        public void ActivateLegalScreen()
        {
            // Swaps the logo panel for the legal panel and starts at the first document.
            logoPanel.gameObject.SetActive(false);
            legalPanel.gameObject.SetActive(true);
            SetData(tempHelper, 0);
            LayoutRebuilder.MarkLayoutForRebuild(legalPanel);
        }

        public void OnPlay()
        {
            // Example with two documents: after SetData(0), the first OnPlay shows index 1, and
            // the second reaches 2, which completes the agreement.
            crtData++;
            if (crtData >= tempHelper.collection.Count)
            {
                OnCompleteAgreement();
            }
            else
            {
                SetData(tempHelper, crtData);
            }
        }

        public void OnNavigate(string url)
        {
            Application.OpenURL(url);
        }


    }
    #endregion
}
