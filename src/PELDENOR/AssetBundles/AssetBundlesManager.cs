/*
 * Persistent singleton that drives asset bundle work through a two-level state machine layered
 * over the base class's download state. SetGameState and SetGameSubState store the new value and
 * run its entry action at once, often chaining into another state. Update polls every frame, and
 * during CHECK_MANDATORY it lets OnCheckMandatory advance sub-states from what GetState reports.
 * Base-class callbacks open popups whose buttons retry, open settings or end the check. The static
 * fields bMandatoryChecked, nRemainingAttempts and nLastTimeChecked rearm the mandatory check
 * about hourly. A queued resource list is applied whenever the game state enters ABG_IDLE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELDENOR.AssetBundles
{
    public class AssetBundlesManager : AssetBundlesManagerAbstract
    {

        /// <summary>
        /// Within this class it is written only through the Instance setter; UpdateResourcesList,
        /// MakeRequestGetList and ComputeResourcesURI read it back.
        /// </summary>
        private static AssetBundlesManager abInstance;
        /// <summary>
        /// Launch origin; SetAwakedFrom changes it only while it is NONE, and NeedToCheckMandatory
        /// allows the mandatory check only for SPLASH_SCENE.
        /// </summary>
        private static ABAwakedFrom awakedFrom;
        private ABGameStates gameState;
        private ABGameSubStates gameSubState;

        /// <summary>
        /// Epoch seconds of the last completed mandatory check, stamped by DoMandatoryChecked;
        /// Update compares it with the clock to rearm the check.
        /// </summary>
        private static long nLastTimeChecked;
        /// <summary>
        /// At most one popup exists: OpenPopUp destroys any current one before instantiating a new
        /// one, and ClosePopup destroys it.
        /// </summary>
        private static UnityGenericPopup unityPopUp;

        /// <summary>
        /// Set to true when the mandatory bundle download starts, either directly or after the
        /// mobile-data OK; nothing here sets it back to false.
        /// </summary>
        public static bool downloadAssetStarted;

        /// <summary>
        /// Pending resource-list JSON; a non-empty value means an update is queued, and
        /// OnUpdateResourcesList empties it after every attempt.
        /// </summary>
        private string sResourcesList = string.Empty;

        public int sizeOfAssetForUserConsent = 10;

        /// <summary>
        /// Controls whether DoMandatoryChecked reloads LoaderScene after a check that asks for a
        /// reload.
        /// </summary>
        [Tooltip("Do not reload LoaderScene")]
        public bool assumeLoaderSceneInAssetBundles = true;

        #region Interface

        public static AssetBundlesManager Instance
        {
            get { return abInstance; }
            set { abInstance = value; }
        }

        public static ABAwakedFrom GetAwakedFrom()
        {
            return awakedFrom;
        }

        /// <summary>
        /// Takes effect only while the value is still NONE, so later callers cannot overwrite
        /// the launch origin.
        /// </summary>
        public static void SetAwakedFrom(ABAwakedFrom newABAwakedFrom)
        {
            if (awakedFrom == ABAwakedFrom.NONE)
            {
                awakedFrom = newABAwakedFrom;
            }
        }

        /// <summary>
        /// Error handlers use this to choose between offering a retry and ending the check. Once
        /// attempts reach zero, or if the app did not start from SPLASH_SCENE, a failure ends the
        /// check at once.
        /// </summary>
        public static bool NeedToCheckMandatory()
        {
            return awakedFrom == ABAwakedFrom.SPLASH_SCENE && !bMandatoryChecked && nRemainingAttempts > 0;
        }

        /// <summary>
        /// Entering ABG_IDLE may chain straight into UPDATE_RESOURCES_LIST if a list is queued; the
        /// stop-downloads state is reset only afterwards.
        /// </summary>
        public void ForceStart()
        {
            SetGameState(ABGameStates.ABG_IDLE);
            SetStopDownloadsState(StopDownloadsState.NONE);
        }

        public void ForceStop()
        {
            SetGameState(ABGameStates.STOPPED);
        }

        /// <summary>
        /// ForceStop sets only the game state. The stop-downloads part comes from
        /// GetStopDownloadsState, which ForceStop does not set directly, so both must agree before
        /// this returns true.
        /// </summary>
        public bool IsCompletelyStopped()
        {
            return GetGameState() == ABGameStates.STOPPED && GetStopDownloadsState() == StopDownloadsState.STOPPED;
        }

        public ABGameStates GetGameState()
        {
            return gameState;
        }

        /// <summary>
        /// The value is stored before the entry action runs. Entry actions may call SetGameState or
        /// SetGameSubState again, so the state after return can differ from the argument.
        /// </summary>
        public void SetGameState(ABGameStates newGameState)
        {
            gameState = newGameState;

            DebugLog("AssetBundlesManager:SetGameState: " + newGameState.ToString());

            switch (newGameState)
            {
                case ABGameStates.ABG_IDLE:
                    // A queued list detours through UPDATE_RESOURCES_LIST, which applies it and
                    // returns here. Because OnUpdateResourcesList always clears sResourcesList,
                    // the second pass takes the IDLE__START branch and the recursion ends.
                    if (NeedToUpdateResourcesList())
                    {
                        SetGameState(ABGameStates.UPDATE_RESOURCES_LIST);
                    }
                    else
                    {
                        SetGameSubState(ABGameSubStates.IDLE__START);
                    }
                    break;
                case ABGameStates.STOPPED:
                    DisableDownloads();
                    break;
                case ABGameStates.CHECK_MANDATORY:
                    {
                        SetGameSubState(ABGameSubStates.MANDATORY__START);
                    }
                    break;
                case ABGameStates.UPDATE_RESOURCES_LIST:
                    OnUpdateResourcesList();
                    SetGameState(ABGameStates.ABG_IDLE);
                    break;
                // TOURNAMENT__START sets ignoreWaitingForUserConfirmationToUseMobileData and moves
                // to TOURNAMENT__DOWNLOAD_BUNDLES; TOURNAMENT__END clears the flag and returns to
                // ABG_IDLE.
                case ABGameStates.DOWNLOAD_TOURNAMENT:
                    SetGameSubState(ABGameSubStates.TOURNAMENT__START);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            // Unity's overloaded comparison makes this false if the object was already destroyed
            // by the time base.Awake returns.
            if (this != null)
            {
                // this gameobject (and the component) need to have  explicitly a DontDestroyOnLoad call. 
                // This will happen in the play build.
                MelmeVio.Utils.PersistenceTracker.MakePersistent(this.gameObject, this.UnloadAllBundles);
            }
        }

        #endregion

        #region Interface External

        /// <summary>
        /// MANDATORY__CHECK_FOR_PID uses this readiness to choose between downloading the list and
        /// ending the check.
        /// </summary>
        public bool IsReadyToCommunicate()
        {
            return this.IsReadyToUse();
        }
        #endregion

        #region Update

        protected override void Update()
        {
            base.Update();

            // isWaitingToRetry is set when the user is sent to device settings for disk space, and
            // the retry waits until the manager reports ready again.
            if (this.IsReadyToUse() && isWaitingToRetry)
            {
                ClosePopup();
                isWaitingToRetry = false;
                Retry();
            }

            switch (GetGameState())
            {
                case ABGameStates.ABG_IDLE:
                    // Rearming is considered only after a completed check or after the attempts
                    // have run out.
                    if (bMandatoryChecked || nRemainingAttempts <= 0)
                    {
                        long nConstTimeCheckMandatory = 3600L; //3600 seconds = 1 hour
                        long nCurrentTime = TimeManager.EpochTime;
                        // Rearms after more than an hour, or when the clock has moved back by over
                        // an hour. With last 1000 and now 4601 it rearms, since 4601 > 4600; with
                        // last 10000 and now 6000 it rearms, since 10000 > 9600. While
                        // nLastTimeChecked is still 0 at start, the first ABG_IDLE frame rearms.
                        if(nCurrentTime > nLastTimeChecked + nConstTimeCheckMandatory || nLastTimeChecked > nCurrentTime + nConstTimeCheckMandatory)
                        {
                            bMandatoryChecked = false;
                            nRemainingAttempts = 3;
                        }
                    }
                    break;
                case ABGameStates.STOPPED:
                    break;
                case ABGameStates.CHECK_MANDATORY:
                    {
                        // The mandatory check advances only here, one poll per frame, by reading
                        // the base-class download state.
                        OnCheckMandatory();
                    }
                    break;
                case ABGameStates.UPDATE_RESOURCES_LIST:
                    break;
                case ABGameStates.DOWNLOAD_TOURNAMENT:
                    break;
            }
        }

        #endregion

        #region Events

        public override void OnManagerNotReadyToUse(string fromWhere)
        {
            DebugLog("AssetBundlesManager:OnManagerNotReadyToUse: (from: " + fromWhere + ")");
        }

        public override void OnDownloadStarted(DownloadType downloadType)
        {
            DebugLog("AssetBundlesManager:OnDownloadStarted: (" + downloadType.ToString() + ")");

            switch (downloadType)
            {
                case DownloadType.LIST:
                    break;
                case DownloadType.ASSET_BUNDLE:
                    break;
                default:
                    break;
            }
        }

        public override void OnDownloadProgress(DownloadType downloadType, ulong nBytes)
        {
        }

        public override void OnDownloadFinished(DownloadType downloadType)
        {
            DebugLog("AssetBundlesManager:OnDownloadFinished: (" + downloadType.ToString() + ")");

            switch (downloadType)
            {
                case DownloadType.LIST:
                    break;
                case DownloadType.ASSET_BUNDLE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Without a connection the state is always set to the no-internet error. With a connection
        /// only list failures change the state, so bundle failures keep whatever state the base
        /// class set.
        /// </summary>
        public override void OnCommunicationError(DownloadType downloadType, int responseCode, string errorMessage)
        {
            if (!Util.IsConnectedToInternet())
            {
                SetState(ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR);
            }
            else if (downloadType == DownloadType.LIST)
            {
                SetState(ABState.LIST_DOWNLOAD_ERROR);
            }


            // Popups appear only while mandatory bundles are downloading. A list failure during
            // MANDATORY__DOWNLOAD_LIST is picked up by OnCheckMandatory instead, which ends the
            // check.
            if (GetGameState() == ABGameStates.CHECK_MANDATORY && GetGameSubState() == ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES)
            {
                if (GetState() == ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR)
                {
                    // The no-internet retry does not use up an attempt.
                    OpenPopUp("Error", "Check your Internet connection and try again", false,
                        new GenericPopupButton("Retry", OnNoInternetTryAgain_FromPopup));
                }
                else if(NeedToCheckMandatory())
                {
                    // Starting from 3 attempts, each retry here decrements the count. Errors 1 to
                    // 3 therefore offer a retry, and the fourth ends the check via MANDATORY__END.
                    OpenPopUp("Error", "There was an unknown error when connecting to the server.", false,
                        new GenericPopupButton("Retry", OnUnknownErrorTryAgain_FromPopup));
                }
                else SetGameSubState(ABGameSubStates.MANDATORY__END);
            }

            DebugLog("AssetBundlesManager:OnCommunicationError: (" + downloadType.ToString() + ", " + responseCode.ToString() + ", " + errorMessage + ")");
        }

        public override void OnNotEnoughDiskSpace(ulong neededToFree)
        {
            if (GetGameState() == ABGameStates.CHECK_MANDATORY && GetGameSubState() == ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES)
            {
                if (GetState() == ABState.BUNDLES_DOWNLOAD_DISK_SPACE_ERROR)
                {
                    // Converts bytes to decimal megabytes: 2,500,000 bytes shows as 2.5.
                    float nSizeNeededToFree = neededToFree / 1000000.0f;
                    OpenPopUp(string.Empty, "There is not enough free space on your phone to download the full experience.\n"
                        + "Plese make some free space (" + nSizeNeededToFree.ToString("0.0") + "Mb) and try again",
                        false, new GenericPopupButton("Settings", OnNoSpaceSettings_FromPopup));
                }
            }

            DebugLog("AssetBundlesManager:OnNotEnoughDiskSpace: (neededToFree: " + neededToFree.ToString() + ")");
        }

        public override void OnWaitingForUserConfirmationToUseMobileData(ulong totalSizeToDownload)
        {
            // Unlike the other handlers, this popup does not depend on the game state, only on the
            // base state being the mobile-data warning.
            if (GetState() == ABState.BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING)
            {
                float nSizeToDownload = totalSizeToDownload / 1000000.0f;
                OpenPopUp("Warning", "Unboxing this Universe requires additional resources to be downloaded"
                    + " (" + nSizeToDownload.ToString("0.0") + "Mb). \n "
                    + "It is advised to use a Wi-fi connection. \n\n "
                    + "Please press OK to start download.", false, new GenericPopupButton("OK", OnMobileDataWarningOk_FromPopup));
            }

            DebugLog("AssetBundlesManager:OnWaitingForUserConfirmationToUseMobileData: (totalSizeToDownload: " + totalSizeToDownload.ToString() + ")");
        }

        public override void OnWrongHashForDownloadedBundle(AssetBundleToDownload bundle)
        {
            if (GetGameState() == ABGameStates.CHECK_MANDATORY && GetGameSubState() == ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES)
            {
                if (GetState() == ABState.BUNDLES_DOWNLOAD_FILE_HASH_ERROR)
                {
                    if(NeedToCheckMandatory())
                    {
                        // Hash failures are not retried here: while attempts remain, the popup
                        // offers only an app restart; otherwise the check ends.
                        ErrorHandler.OpenPopUp("Error", "There was an unknown error when connecting to the server.", false,
                            ErrorHandler.MakeButton("restartApp"));
                    }else SetGameSubState(ABGameSubStates.MANDATORY__END);
                }
            }

            DebugLog("AssetBundlesManager:OnWrongHashForDownloadedBundle: (: " + bundle.elementAsset.name + ")");
        }

        public override void OnWrongVersionOrBuildTargetForDownloadedBundle(AssetBundleToDownload bundle)
        {
            if (GetGameState() == ABGameStates.CHECK_MANDATORY && GetGameSubState() == ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES)
            {
                if (GetState() == ABState.BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR)
                {
                    // Marks the check as done without reloading, so it is not attempted again
                    // until Update rearms it after an hour.
                    DoMandatoryChecked(false);
                }
            }

            DebugLog("AssetBundlesManager:OnWrongVersionOrBuildTargetForDownloadedBundle: (: " + bundle.elementAsset.name + ")");
        }

        #endregion



        #region Internal Functions SubStates

        private ABGameSubStates GetGameSubState()
        {
            return gameSubState;
        }

        /// <summary>
        /// Follows the same store-then-enter pattern as SetGameState; MANDATORY__START passes
        /// straight on to MANDATORY__CHECK_FOR_PID, where OnCheckMandatory takes over.
        /// </summary>
        private void SetGameSubState(ABGameSubStates newGameSubState)
        {
            gameSubState = newGameSubState;

            DebugLog("AssetBundlesManager:SetGameSubState: " + newGameSubState.ToString());

            switch (newGameSubState)
            {
                case ABGameSubStates.MANDATORY__START:
                    SetGameSubState(ABGameSubStates.MANDATORY__CHECK_FOR_PID);
                    break;
                case ABGameSubStates.MANDATORY__CHECK_FOR_PID:
                    break;
                case ABGameSubStates.MANDATORY__DOWNLOAD_LIST:
                    {
                        // Clears the base state so that a stale error or DONE from an earlier run
                        // is not read by OnCheckMandatory; the coroutine then covers the MANDATORY
                        // group only.
                        SetState(ABState.IDLE);

                        List<AssetBundlesGroupsTypes> assetBundlesGroupsTypeListToUpdate = new List<AssetBundlesGroupsTypes>();
                        assetBundlesGroupsTypeListToUpdate.Clear();
                        assetBundlesGroupsTypeListToUpdate.Add(AssetBundlesGroupsTypes.MANDATORY);
                        StartCoroutine(DownloadList(assetBundlesGroupsTypeListToUpdate, false));
                    }
                    break;
                case ABGameSubStates.MANDATORY__CHECK_FOR_MODIFICATIONS:
                    // Missing or changed bundles lead either to the consent wait or straight to
                    // the download. An intact group completes the check, reloading only if
                    // WasRestoredFromEmbedded says so.
                    if (!CheckGroupIntegrity(AssetBundlesGroupsTypes.MANDATORY))
                    {
                        if (CheckUserConsent())
                        {
                            // No entry action and no poll advance this sub-state;
                            // OnMobileDataWarningOk_FromPopup is the handler here that moves on to
                            // MANDATORY__DOWNLOAD_BUNDLES.
                            SetGameSubState(ABGameSubStates.MANDATORY__WAIT_FOR_USER_CONSENT);
                        }
                        else
                        {
                            downloadAssetStarted = true;
                            SetGameSubState(ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES);
                        }
                    }
                    else
                    {
                        DoMandatoryChecked(WasRestoredFromEmbedded());
                    }
                    break;
                case ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES:
                    {
                        // Completion is detected later in OnCheckMandatory, which calls
                        // DoMandatoryChecked(true) once the base state is BUNDLES_DOWNLOAD_DONE.
                        SetState(ABState.IDLE);
                        StartDownloadAllAssetsFromGroup(AssetBundlesGroupsTypes.MANDATORY);
                    }
                    break;
                case ABGameSubStates.MANDATORY__FORCE_SKIP:
                    break;
                case ABGameSubStates.MANDATORY__END:
                    // Leaving through ABG_IDLE also applies any resource list queued during the
                    // check.
                    SetGameState(ABGameStates.ABG_IDLE);
                    break;
                case ABGameSubStates.TOURNAMENT__START:
                    ignoreWaitingForUserConfirmationToUseMobileData = true;
                    SetGameSubState(ABGameSubStates.TOURNAMENT__DOWNLOAD_BUNDLES);
                    break;
                case ABGameSubStates.TOURNAMENT__DOWNLOAD_BUNDLES:
                    break;
                case ABGameSubStates.TOURNAMENT__END:
                    ignoreWaitingForUserConfirmationToUseMobileData = false;
                    SetGameState(ABGameStates.ABG_IDLE);
                    break;
                case ABGameSubStates.IDLE__START:
                default:
                    break;
            }
        }

        private void OnCheckMandatory()
        {
            switch (GetGameSubState())
            {
                case ABGameSubStates.MANDATORY__START:
                    waitingForUserConfirmationToUseMobileData = true;
                    break;
                case ABGameSubStates.MANDATORY__CHECK_FOR_PID:
                    if (IsReadyToCommunicate())
                    {
                        SetGameSubState(ABGameSubStates.MANDATORY__DOWNLOAD_LIST);
                    }
                    else
                    {
                        SetGameSubState(ABGameSubStates.MANDATORY__END);
                    }
                    break;
                case ABGameSubStates.MANDATORY__DOWNLOAD_LIST:
                    {
                        switch (GetState())
                        {
                            case ABState.LIST_DOWNLOAD_START:
                                break;
                            case ABState.LIST_DOWNLOAD_READY:
                                // MakeRequestGetList switches the state to
                                // LIST_DOWNLOAD_IN_PROGRESS, so the request goes out once per
                                // READY.
                                MakeRequestGetList();
                                break;
                            case ABState.LIST_DOWNLOAD_IN_PROGRESS:
                                break;
                            case ABState.LIST_DOWNLOAD_ERROR:
                            case ABState.LIST_DOWNLOAD_NO_INTERNET_ERROR:
                            case ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR:
                                // These cases end the check without calling DoMandatoryChecked, so
                                // bMandatoryChecked stays false and NeedToCheckMandatory can still
                                // allow another run.
                                SetGameSubState(ABGameSubStates.MANDATORY__END);
                                break;
                            case ABState.LIST_DOWNLOAD_DONE:
                                SetGameSubState(ABGameSubStates.MANDATORY__CHECK_FOR_MODIFICATIONS);
                                break;
                        }
                        break;
                    }
                case ABGameSubStates.MANDATORY__CHECK_FOR_MODIFICATIONS:
                    break;
                case ABGameSubStates.MANDATORY__WAIT_FOR_USER_CONSENT:
                    break;
                case ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES:
                    switch (GetState())
                    {
                        case ABState.BUNDLES_DOWNLOAD_ERROR:
                        case ABState.BUNDLES_DOWNLOAD_DISK_SPACE_ERROR:
                        case ABState.BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING:
                        case ABState.BUNDLES_DOWNLOAD_FILE_HASH_ERROR:
                        case ABState.BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR:
                        case ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR:
                        case ABState.BUNDLES_DOWNLOAD_START:
                        case ABState.BUNDLES_DOWNLOAD_IN_PROGRESS:
                            break;
                        case ABState.BUNDLES_DOWNLOAD_DONE:
                            DoMandatoryChecked(true);
                            break;
                    }
                    break;
                case ABGameSubStates.MANDATORY__FORCE_SKIP:
                    break;
                case ABGameSubStates.MANDATORY__END:
                    break;
                default:
                    // Any other sub-state reached under CHECK_MANDATORY, such as a tournament or
                    // idle one, returns the game to ABG_IDLE.
                    SetGameState(ABGameStates.ABG_IDLE);
                    break;
            }
        }


        /// <summary>
        /// The sub-state is ended, which also sets ABG_IDLE, before LoaderScene is loaded, so the
        /// persistent manager is idle when the scene reloads.
        /// </summary>
        private void DoMandatoryChecked(bool reloadGame)
        {
            nLastTimeChecked = TimeManager.EpochTime;
            bMandatoryChecked = true;
            SetGameSubState(ABGameSubStates.MANDATORY__END);
            if (assumeLoaderSceneInAssetBundles && reloadGame)
            {
                SceneManager.LoadScene("LoaderScene");
            }
        }

        /// <summary>
        /// Starting as true keeps NeedToCheckMandatory false until Update rearms the check on the
        /// first ABG_IDLE frame.
        /// </summary>
        private static bool bMandatoryChecked = true;
        private static int nRemainingAttempts = 3;

        public void OnNoInternetTryAgain_FromPopup()
        {
            ClosePopup();
            Retry();
        }

        /// <summary>
        /// Only uses up an attempt; it neither closes the popup nor retries.
        /// </summary>
        public void OnDownloadErrorTryAgain_FromPopup()
        {
            --nRemainingAttempts;
        }

        private void OnUnknownErrorTryAgain_FromPopup()
        {
            OnDownloadErrorTryAgain_FromPopup();
            OnNoInternetTryAgain_FromPopup();
        }

        public void OnDiskSpaceErrorTryAgain_FromPopup()
        {
        }

        public void OnMobileDataWarningAgain_FromPopup()
        {
        }

        /// <summary>
        /// The flags are updated before entering MANDATORY__DOWNLOAD_BUNDLES, whose entry action
        /// starts the group download immediately.
        /// </summary>
        public void OnMobileDataWarningOk_FromPopup()
        {
            ClosePopup();
            waitingForUserConfirmationToUseMobileData = false;
            ignoreWaitingForUserConfirmationToUseMobileData = true;
            SetGameSubState(ABGameSubStates.MANDATORY__DOWNLOAD_BUNDLES);
            downloadAssetStarted = true;
        }

        public void OnNoSpaceSettings_FromPopup()
        {
            isWaitingToRetry = true;
            NativeBindings.OpenSettings();
        }

        #endregion

        #region Auto Update Asset bundle resource list

        public bool NeedToUpdateResourcesList()
        {
            return !string.IsNullOrEmpty(sResourcesList);
        }

        public void UpdateResourcesList(string sNewResourcesList)
        {
            sResourcesList = sNewResourcesList;
            // Outside ABG_IDLE the list stays queued until the next SetGameState(ABG_IDLE) sees
            // NeedToUpdateResourcesList.
            if (Instance.GetGameState() == ABGameStates.ABG_IDLE)
            {
                OnUpdateResourcesList();
            }
        }

        /// <summary>
        /// Collects the type of every resource entry, duplicates included, and hands them to
        /// PrepareList before storing the parsed list with UpdateAssetBundlesRMS. A null, empty or
        /// unparsable list changes nothing apart from logging.
        /// </summary>
        public void OnUpdateResourcesList()
        {
            AssetBundlesList assetBundlesList = null;
            try
            {
                assetBundlesList = JsonUtility.FromJson<AssetBundlesList>(sResourcesList);

                // check resource list
                if (assetBundlesList != null && assetBundlesList.resources != null && assetBundlesList.resources.Count > 0)
                {
                    List<AssetBundlesGroupsTypes> assetBundlesGroupsTypeList = new List<AssetBundlesGroupsTypes>();

                    // operate over all assets bundles
                    for (int typeIndex = 0; typeIndex < assetBundlesList.resources.Count; typeIndex++)
                    {
                        // save asset bundles group type
                        assetBundlesGroupsTypeList.Add(assetBundlesList.resources[typeIndex].type);
                    }

                    PrepareList(assetBundlesGroupsTypeList);
                    UpdateAssetBundlesRMS(assetBundlesList);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error parsing resources from ResourcesList - exception: " + e);
            }

            // Cleared on success, on empty input and on exceptions alike; this is what stops
            // ABG_IDLE and UPDATE_RESOURCES_LIST from re-entering each other.
            sResourcesList = string.Empty;
        }

        #endregion

        #region Communication



        /// <summary>
        /// Success goes to ListRequestDone, and any failure is routed to OnCommunicationError as a
        /// list error with code -1.
        /// </summary>
        private void MakeRequestGetList()
        {
            SetState(ABState.LIST_DOWNLOAD_IN_PROGRESS);

            List<AssetBundlesGroupsTypes> assetBundlesGroupsTypeListToUpdate = null;
            assetBundlesGroupsTypeListToUpdate = Instance.GetAssetBundlesGroupsTypeListToUpdate();

            RequestManagerPlayer requestManager = RequestManagerPlayer.Instance;

            RequestABList request = new RequestABList(requestManager, GetSettings());
            request.SetCallbacks(new RequestBase.RequestCompletionDelegate(ListRequestDone), () =>
            {
                OnCommunicationError(DownloadType.LIST, -1, "communicationError");
            });
            request.Init(RequestBase.MethodEnum.get, GetAssetBundlesGroupsTypeListToUpdate());
            requestManager.MakeRequest(request);
        }

        /// <summary>
        /// Buttons are added in argument order, and _isLocalized applies to both the title and the
        /// body.
        /// </summary>
        public static void OpenPopUp(string _title, string _body, bool _isLocalized, params GenericPopupButton[] _buttons)
        {
            if (unityPopUp != null)
            {
                Destroy(unityPopUp.gameObject);
                unityPopUp = null;
            }
            if (unityPopUp == null)
            {
                unityPopUp = MonoBehaviour.Instantiate(Resources.Load<UnityGenericPopup>("UnityGenericPopup"));
            }
            else unityPopUp.ClearButtons();

            unityPopUp.SetTitle(_title, _isLocalized);
            unityPopUp.SetBody(_body, _isLocalized);
            foreach (var button in _buttons)
            {
                unityPopUp.AddButton(button);
            }
        }

        public static void ClosePopup()
        {
            MonoBehaviour.Destroy(unityPopUp.gameObject);
            unityPopUp = null;
        }

        /// <summary>
        /// A parse failure is reported as a list communication error, so it takes the same path as
        /// a network failure.
        /// </summary>
        private void ListRequestDone(RequestBase request)
        {
            string responsePayload = request.GetResponsePayload();
            AssetBundlesList assetBundlesList = null;
            try
            {
                assetBundlesList = JsonUtility.FromJson<AssetBundlesList>(responsePayload);
                UpdateAssetBundlesRMS(assetBundlesList);
            }
            catch (Exception e)
            {
                Debug.LogError("Error parsing response for resource API Call - exception: " + e);
                OnCommunicationError(DownloadType.LIST, -1, "parsingError");
            }
        }

        #endregion

        #region LinkUtils

        /// <summary>
        /// Builds /version/platformFolder followed by one query pair per group. Each pair maps the
        /// group's integer value to its stored assets hash, or to DEFAULT_ASSETS_HASH when none is
        /// stored. For example, version 7 and groups with values 1 and 3 give
        /// /7/&lt;folder&gt;?1=&lt;hash1&gt;&amp;3=&lt;hash3&gt;. A null or empty list returns an
        /// empty string.
        /// </summary>
        public static string ComputeResourcesURI(List<AssetBundlesGroupsTypes> assetBundlesGroupsTypeListToUpdate)
        {
            string resourcesURI = string.Empty;
            if (assetBundlesGroupsTypeListToUpdate != null && assetBundlesGroupsTypeListToUpdate.Count > 0)
            {
                for (int i = 0; i < assetBundlesGroupsTypeListToUpdate.Count; i++)
                {
                    AssetBundlesListElement element = Instance != null ? Instance.GetRMSAssetBundlesListElement(assetBundlesGroupsTypeListToUpdate[i]) : null;
                    string sHashAssetBundlePart = AssetBundlesListElement.DEFAULT_ASSETS_HASH();
                    if (element != null)
                    {
                        sHashAssetBundlePart = element.assets_hash;
                    }
                    if (string.IsNullOrEmpty(resourcesURI))
                    {
                        // Without an Instance, a fresh AssetBundlesSettings supplies the version
                        // and the folder.
                        AssetBundlesSettings abSettings = Instance != null ? Instance.GetSettings() : new AssetBundlesSettings();
                        resourcesURI += "/" + abSettings.currentVersion().ToString() + "/" + abSettings.platformFolder(GetCurrentTarget());
                        resourcesURI += "?" + ((int)assetBundlesGroupsTypeListToUpdate[i]).ToString() + "=" + sHashAssetBundlePart;
                    }
                    else
                    {
                        resourcesURI += "&" + ((int)assetBundlesGroupsTypeListToUpdate[i]).ToString() + "=" + sHashAssetBundlePart;
                    }
                }
            }
            return resourcesURI;
        }

        #endregion
    }
}
