#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


namespace PELDENOR.AssetBundles
{
    public abstract class AssetBundlesManagerAbstract : MonoBehaviour
    {
        public delegate void DownloadProgressCallback(string fileName, float fProgress, ulong nBytes);

        public delegate void DownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes);

        public delegate void DownloadErrorCallback(string fileName, int responseCode, string errorMessage);


        [Tooltip("Enable/disable debug")]
        public bool enableDebug = true;

        [Tooltip("enable = load assets from AssetDatabase, disable = load assets from generated assetBundles")]
        public bool simulateAssetBundleInEditor = true;

        [System.NonSerialized]
        [Tooltip("Set to wait or not for user confirmation to use MobileData")]
        public bool waitingForUserConfirmationToUseMobileData = true;

        [Tooltip("the flow is blocked by a popup")]
        public static bool isWaitingToRetry = false;

        [Tooltip("Check after download if the bundle's version and buildTarget are compatible with the current one")]
        public bool checkAssetBundleVersionAndBuildTargetOnDownload = true;

        [Tooltip("Set to unload or not the loaded objects if the parent assetBundle is unload")]
        public bool onUnloadUnloadAllLoadedObjects = true;

        private const AssetBundlesTarget currentTarget = AssetBundlesTarget.Android;
        private AssetBundlesManagerAbstract.ABState state = AssetBundlesManagerAbstract.ABState.NONE;
        private AssetBundlesManagerAbstract.StopDownloadsState stopDownloads;
        private AssetBundlesSettings abSettings;
        private AssetBundlesUtils abUtils;
        private AssetBundlesRMS abRMS;
        private bool abEmbeddedListLoaded;
        private AssetBundlesList abEmbeddedList;
        [Tooltip("Asset Bundles Specific Data")]
        public AssetBundlesSpecificData abSpecificData;
        [HideInInspector]
        public bool ignoreWaitingForUserConfirmationToUseMobileData;
        private AssetBundlesManagerAbstract.DownloadFileData currentDownloadFileData;
        private ulong currentDownloadedSize;
        private List<AssetBundlesGroupsTypes> assetBundlesGroupTypesListToUpdate;
        private List<AssetBundleToDownload> bundlesToDownloadList;
        private AssetBundlesManagerAbstract.DownloadProgress bundlesDownloadProgress;
        private AssetBundleToDownload currentBundleToDownload;
        private bool restoredFromEmbedded;


        public enum DownloadType
        {
            LIST,
            ASSET_BUNDLE
        }


        public enum ABState
        {
            NONE = 0,

            // ======= MANAGER STATES =======
            AWAKE_STARTED = 11,
            AWAKE_ERROR = 12,
            AWAKE_COMPLETE = 13,

            READY_TO_USE = 100,

            IDLE = 200,

            // ======= LIST DOWNLOAD STATES =======
            LIST_DOWNLOAD_START = 300,
            LIST_DOWNLOAD_READY = 305,
            LIST_DOWNLOAD_IN_PROGRESS = 310,
            LIST_DOWNLOAD_ERROR = 321,
            LIST_DOWNLOAD_NO_INTERNET_ERROR = 322,
            LIST_DOWNLOAD_DONE = 399,

            // ======= BUNDLES DOWNLOAD STATES =======
            BUNDLES_DOWNLOAD_START = 400,
            BUNDLES_DOWNLOAD_IN_PROGRESS = 410,
            BUNDLES_DOWNLOAD_ERROR = 421,
            BUNDLES_DOWNLOAD_DISK_SPACE_ERROR = 422,
            BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING = 423,
            BUNDLES_DOWNLOAD_FILE_HASH_ERROR = 424,
            BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR = 425,
            BUNDLES_DOWNLOAD_NO_INTERNET_ERROR = 426,
            BUNDLES_DOWNLOAD_DONE = 499,
        };

        public enum StopDownloadsState
        {
            NONE,
            TRY_TO_STOP,
            STOPPED,
        };


        public abstract void OnManagerNotReadyToUse(string fromWhere);

        public abstract void OnDownloadStarted(AssetBundlesManagerAbstract.DownloadType downloadType);

        public abstract void OnDownloadProgress(AssetBundlesManagerAbstract.DownloadType downloadType, ulong nBytes);

        public abstract void OnDownloadFinished(AssetBundlesManagerAbstract.DownloadType downloadType);

        public abstract void OnCommunicationError(
            AssetBundlesManagerAbstract.DownloadType downloadType,
            int responseCode,
            string errorMessage);

        public abstract void OnNotEnoughDiskSpace(ulong neededToFree);

        public abstract void OnWaitingForUserConfirmationToUseMobileData(ulong totalSizeToDownload);

        public abstract void OnWrongHashForDownloadedBundle(AssetBundleToDownload bundle);

        public abstract void OnWrongVersionOrBuildTargetForDownloadedBundle(AssetBundleToDownload bundle);

        public void SetOnUnloadUnloadAllLoadedObjects(bool newValue)
        {
            onUnloadUnloadAllLoadedObjects = newValue;
            AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects = onUnloadUnloadAllLoadedObjects;
        }

        public AssetBundlesManagerAbstract.ABState GetState()
        {
            return state;
        }

        public void SetState(AssetBundlesManagerAbstract.ABState newState)
        {
            DebugLog((
                    (((("AssetBundlesManager:SetState(" + newState.ToString() + ") .... oldState:") +
                       this.state.ToString())))));

            state = newState;
        }

        public bool IsListDownload()
        {
            return (int) GetState() >= 300 && (int) GetState() <= 399;
        }

        public bool IsBundleDownload()
        {
            return (int) GetState() >= 400 && (int) GetState() <= 499;
        }

        protected AssetBundlesManagerAbstract.StopDownloadsState GetStopDownloadsState()
        {
            return stopDownloads;
        }

        protected void SetStopDownloadsState(AssetBundlesManagerAbstract.StopDownloadsState newState)
        {
            DebugLog((((("AssetBundlesManager:SetStopDownloadsState(" + newState.ToString() + ") .... oldStopDownloadsState:") + this.state.ToString()))));

            stopDownloads = newState;
        }

        public void DisableDownloads()
        {
            if (GetStopDownloadsState() != AssetBundlesManagerAbstract.StopDownloadsState.NONE)
            {
                return;
            }

            SetStopDownloadsState(AssetBundlesManagerAbstract.StopDownloadsState.TRY_TO_STOP);
        }

        public void EnableDownloads()
        {
            if (GetStopDownloadsState() == AssetBundlesManagerAbstract.StopDownloadsState.NONE)
            {
                return;
            }

            SetStopDownloadsState(AssetBundlesManagerAbstract.StopDownloadsState.NONE);
        }

        public virtual bool IsReadyToUse()
        {
            return (int) GetState() >= 100;
        }

        public static AssetBundlesTarget GetCurrentTarget()
        {
            return AssetBundlesTarget.Android;
        }

        public AssetBundlesSettings GetSettings()
        {
            return abSettings;
        }

        public ulong GetBundlesDownloadTotal()
        {
            return bundlesDownloadProgress.totalStart;
        }

        public ulong GetBundlesDownloadRemaining()
        {
            return bundlesDownloadProgress.currentFileDownloaded > bundlesDownloadProgress.totalRemaining
                ? 0
                : bundlesDownloadProgress.totalRemaining - bundlesDownloadProgress.currentFileDownloaded;
        }

        //////////////////////////////////////////////////////////////////
        // Private Methods
        //////////////////////////////////////////////////////////////////
        private void ResetCurrentDownloadFileData()
        {
            currentDownloadFileData.name = string.Empty;
            currentDownloadedSize = 0ul;
        }

        private bool IsCurrentDownloadFileDataSet()
        {
            return !string.IsNullOrEmpty(currentDownloadFileData.name);
        }

        private void ResetBundlesToDownloadList()
        {
            bundlesToDownloadList = null;
            bundlesDownloadProgress.Init(0ul);
            currentBundleToDownload = null;
        }

        protected void DebugLog(string debugText)
        {

        }

        protected void DebugError(string debugText)
        {
            Debug.LogError(debugText);
        }

        private static bool IsPathInsideFolder(string folder, string fullPath)
        {
            try
            {
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(fullPath).StartsWith(baseFull, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private void DeleteBundleFile(string folder, string bundleName)
        {
            string fullPath = Path.Combine(folder, bundleName);
            if (IsPathInsideFolder(folder, fullPath))
            {
                abUtils.DeleteFile(fullPath);
            }
        }


        //This is a wrapper to return enumerators
        public static IEnumerator RunAndGet<T>(IEnumerator target, System.Action<T> output)
        {
            object result = null;
            while (target.MoveNext())
            {
                result = target.Current;
                yield return result;
            }

            output((T) result);
        }

        //////////////////////////////////////////////////////////////////
        // Virtual Methods
        //////////////////////////////////////////////////////////////////
        protected virtual void Awake()
        {
            if (AssetBundlesManager.Instance == null)
            {
                SetState(AssetBundlesManagerAbstract.ABState.AWAKE_STARTED);

                AssetBundlesManager.Instance = (AssetBundlesManager) this;
                AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects = onUnloadUnloadAllLoadedObjects;
                StartCoroutine(InitManager());
            }
            else
            {
                //NOTE: Makes sure there's only the Instance up and running at start time of the game/application
                DestroyImmediate(this);
            }
        }

        protected virtual void Update()
        {
            //Update state when download is stopped
            if (GetStopDownloadsState() == AssetBundlesManagerAbstract.StopDownloadsState.TRY_TO_STOP)
            {
                if ((int) GetState() >= 100 &&
                    GetState() != AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_IN_PROGRESS &&
                    GetState() != AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_IN_PROGRESS)
                    SetStopDownloadsState(AssetBundlesManagerAbstract.StopDownloadsState.STOPPED);
            }
        }

        //////////////////////////////////////////////////////////////////
        // Init/Clear Methods
        //////////////////////////////////////////////////////////////////
        private IEnumerator InitManager()
        {
            if (abSpecificData == null)
            {
                SetState(AssetBundlesManagerAbstract.ABState.AWAKE_ERROR);

                DebugError("AssetBundlesManager:OnInit: abSpecificData is not set!");
            }
            else
            {
                abSettings = new AssetBundlesSettings();
                abUtils = new AssetBundlesUtils();

                yield return LoadAssetBundlesRMS();

                SetState(AssetBundlesManagerAbstract.ABState.AWAKE_COMPLETE);
                SetState(AssetBundlesManagerAbstract.ABState.READY_TO_USE);
            }
        }

        private IEnumerator LoadAssetBundlesRMS()
        {
            ClearRMS();

            bool bNeedToSaveRMS = false;
            string sSaveLocation = abSettings.rmsLocation();
            string sFileName = abSettings.rmsFileName;
            string sFromRMS = abUtils.LoadStringFromFile(sSaveLocation, sFileName, false);
            yield return null;

            bool bCreateNewRMS = false;
            if (string.IsNullOrEmpty(sFromRMS))
            {
                bCreateNewRMS = true;
            }
            else
            {
                abRMS = JsonUtility.FromJson<AssetBundlesRMS>(sFromRMS);
                if (abRMS != null && abRMS.resources == null)
                {
                    bCreateNewRMS = true;
                }
                else if (abRMS.version != abSettings.currentVersion())
                {
                    string sLocationToDelete = abSettings.rmsVersionLocation(abRMS.version);
                    //NOTE: no need to give back the space to the device
                    abUtils.DeleteDirectory(sLocationToDelete, false);
                    yield return null;

                    bCreateNewRMS = true;
                }
                else if (abRMS.lastAppVersion != Application.version)
                {
                    LoadAssetBundlesEmbeddedList();
                    yield return null;

                    // remove any embedded assets set in the local listfrom the RMS if they are not in the embeddedList
                    for (int nListCount = 0; nListCount < abRMS.resources.Count; nListCount++)
                    {
                        if (abRMS.resources[nListCount].assets != null)
                        {
                            AssetBundlesListElement extListElement = null;
                            if (abEmbeddedList != null && abEmbeddedList.resources != null &&
                                abEmbeddedList.resources.Count > 0)
                            {
                                extListElement = abEmbeddedList.FindListElement(abRMS.resources[nListCount].type);
                            }

                            for (int nAssetCount = abRMS.resources[nListCount].assets.Count - 1;
                                nAssetCount >= 0;
                                nAssetCount--)
                            {
                                if (abRMS.resources[nListCount].assets[nAssetCount].loc ==
                                    AssetBundleLocation.EMBEDDED)
                                {
                                    bool bExists = false;
                                    if (extListElement != null && extListElement.assets != null)
                                    {
                                        AssetBundlesListElementAsset extListElement_asset =
                                            extListElement.FindListElementAsset(
                                                abRMS.resources[nListCount].assets[nAssetCount].name);
                                        if (extListElement_asset != null &&
                                            extListElement_asset.loc == AssetBundleLocation.EMBEDDED)
                                        {
                                            bExists = true;
                                        }
                                    }

                                    if (!bExists)
                                    {
                                        abRMS.resources[nListCount].assets.RemoveAt(nAssetCount);
                                    }
                                }
                            }
                        }
                    }

                    if (abEmbeddedList != null && abEmbeddedList.resources != null &&
                        abEmbeddedList.resources.Count > 0)
                    {
                        for (int i = 0; i < abEmbeddedList.resources.Count; i++)
                        {
                            RestoreGroupFromEmbedded(abEmbeddedList.resources[i].type, false, true);
                            yield return null;
                        }
                    }

                    abRMS.lastAppVersion = Application.version;
                    bNeedToSaveRMS = true;
                }
            }

            if (bCreateNewRMS)
            {
                abRMS = new AssetBundlesRMS(abSettings.currentVersion());

                LoadAssetBundlesEmbeddedList();
                yield return null;

                if (abEmbeddedList != null && abEmbeddedList.resources != null)
                {
                    for (int nListCount = 0; nListCount < abEmbeddedList.resources.Count; nListCount++)
                    {
                        AssetBundlesListElement repoListElement =
                            new AssetBundlesListElement(abEmbeddedList.resources[nListCount].type);
                        repoListElement.address = abEmbeddedList.resources[nListCount].address;
                        repoListElement.assets_hash = abEmbeddedList.resources[nListCount].assets_hash;

                        for (int nAssetCount = 0;
                            nAssetCount < abEmbeddedList.resources[nListCount].assets.Count;
                            nAssetCount++)
                        {
                            AssetBundlesListElementAsset repoAsset =
                                new AssetBundlesListElementAsset(
                                    abEmbeddedList.resources[nListCount].assets[nAssetCount]);
                            repoAsset.loc = AssetBundleLocation.EMBEDDED;

                            repoListElement.assets.Add(repoAsset);
                        }

                        abRMS.resources.Add(repoListElement);
                    }
                }

                bNeedToSaveRMS = true;
            }

            if (bNeedToSaveRMS)
            {
                SaveAssetBundlesRMS();
                bNeedToSaveRMS = false;
            }

            yield return null;
        }

        private void SaveAssetBundlesRMS()
        {
            if (abRMS != null)
            {
                string sSaveLocation = abSettings.rmsLocation();
                string sSaveFileName = abSettings.rmsFileName;
                abUtils.CreateDirectory(sSaveLocation);
                abUtils.SaveStringToFile(abSpecificData.enableEncryption, sSaveLocation, sSaveFileName,JsonUtility.ToJson(abRMS, true));
            }
        }

        private void LoadAssetBundlesEmbeddedList()
        {
            if (!abEmbeddedListLoaded)
            {
                abEmbeddedList = null;
                string location =
                    abSettings.platformEmbeddedLocation(AssetBundlesTarget.Android);
                string sFromFile = abUtils.LoadStringFromFile(location, abSettings.listFileName, true);
                if (!string.IsNullOrEmpty(sFromFile))
                {
                    abEmbeddedList = JsonUtility.FromJson<AssetBundlesList>(sFromFile);
                }

                abEmbeddedListLoaded = true;
            }
        }

        public bool CheckIfAssetBundlesGroupNeedsUpdate(AssetBundlesGroupsTypes groupType, string assetsHash)
        {
            bool bResult = false;
            AssetBundlesListElement extListElement = abRMS.FindListElement(groupType);
            if (extListElement == null || extListElement.assets_hash != assetsHash)
            {
                bResult = true;
            }

            return bResult;
        }

        private IEnumerator DownloadFile(string fileName, string fileSourceLocation, string fileDestinationLocation,
            AssetBundlesManagerAbstract.DownloadProgressCallback progressCallback,
            AssetBundlesManagerAbstract.DownloadDoneCallback doneCallback,
            AssetBundlesManagerAbstract.DownloadErrorCallback errorCallback)
        {
            DebugLog("AssetBundlesManager:DownloadFile: " + fileName + " from: " + fileSourceLocation);

            currentDownloadedSize = 0ul;
            currentDownloadFileData.Set(fileName, fileSourceLocation, fileDestinationLocation, progressCallback,
                doneCallback, errorCallback);

            if (abUtils.InternetReachability())
            {
                string sourceFullFileName = Path.Combine(fileSourceLocation, fileName).Replace('\\', '/');
                bool bSaveOnDisk = !string.IsNullOrEmpty(fileDestinationLocation);
                string destinationFullFileName = bSaveOnDisk
                    ? Path.Combine(fileDestinationLocation, fileName)
                    : fileName;
                if (bSaveOnDisk && !IsPathInsideFolder(fileDestinationLocation, destinationFullFileName))
                {
                    SetState(IsListDownload()
                        ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_ERROR
                        : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR);
                    errorCallback(fileName, -1, "INVALID_FILE_NAME");
                    yield break;
                }
                using (UnityWebRequest currentRequest = UnityWebRequest.Get(sourceFullFileName))
                {
                    if (bSaveOnDisk)
                    {
                        abUtils.CreateDirectory(fileDestinationLocation);
                        currentRequest.downloadHandler = new DownloadHandlerFile(destinationFullFileName) { removeFileOnAbort = true };
                    }

                    AsyncOperation asyncOp = currentRequest.SendWebRequest();

                    while (!asyncOp.isDone)
                    {
                        DebugLog("AssetBundlesManager:DownloadFile: " + currentRequest.downloadedBytes + " bytes : " +
                                 (currentRequest.downloadProgress * 100f) + "%");
                        ulong downloadedBytes = currentRequest.downloadedBytes;
                        if (progressCallback != null)
                        {
                            progressCallback(fileName, currentRequest.downloadProgress,
                                downloadedBytes - currentDownloadedSize);
                            currentDownloadedSize = downloadedBytes;
                        }

                        if (GetStopDownloadsState() != AssetBundlesManagerAbstract.StopDownloadsState.NONE)
                        {
                            currentRequest.Abort();
                        }
                        else
                        {
                            yield return null;
                        }
                    }

                    if (GetStopDownloadsState() == AssetBundlesManagerAbstract.StopDownloadsState.NONE)
                    {
                        if (currentRequest.isNetworkError)
                        {
                            SetState(IsListDownload()
                                ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_ERROR
                                : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR);
                            errorCallback(fileName, -1, currentRequest.error);
                        }
                        else if (!abUtils.IsResponseCodeOK(currentRequest.responseCode))
                        {
                            SetState(IsListDownload()
                                ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_ERROR
                                : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR);
                            errorCallback(fileName, (int) currentRequest.responseCode, currentRequest.error);
                        }
                        else
                        {
                            ulong alreadyReportedSize = currentDownloadedSize;
                            ResetCurrentDownloadFileData();

                            if (doneCallback != null)
                            {
                                string sDownloadedData;
                                if (IsListDownload())
                                {
                                    if (bSaveOnDisk)
                                    {
                                        sDownloadedData = File.ReadAllText(destinationFullFileName);
                                    }
                                    else
                                    {
                                        sDownloadedData = currentRequest.downloadHandler.text;
                                    }
                                }
                                else
                                {
                                    sDownloadedData = "WARNING: Don't use this! The data was saved on disk!";
                                }

                                ulong totalBytes = currentRequest.downloadedBytes - alreadyReportedSize;

                                doneCallback(fileName, sDownloadedData, totalBytes);
                            }
                        }
                    }
                }
            }
            else
            {
                if (GetStopDownloadsState() == AssetBundlesManagerAbstract.StopDownloadsState.NONE)
                {
                    SetState(IsListDownload()
                        ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_NO_INTERNET_ERROR
                        : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR);
                    errorCallback(fileName, abUtils.NoInternetReachabilityErrorCode(), string.Empty);
                }
            }

            if (GetStopDownloadsState() != AssetBundlesManagerAbstract.StopDownloadsState.NONE)
            {
                SetState(IsListDownload()
                    ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_ERROR
                    : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR);
                errorCallback(fileName, -1, "DOWNLOAD_FORCE_STOPPED");
            }
        }

        //////////////////////////////////////////////////////////////////
        // Download Logic
        //////////////////////////////////////////////////////////////////
        public void Retry()
        {
            if (IsReadyToUse())
            {
                if (IsCurrentDownloadFileDataSet())
                {
                    SetState(IsListDownload()
                        ? AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_IN_PROGRESS
                        : AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_IN_PROGRESS);

                    StartCoroutine(DownloadFile(currentDownloadFileData.name, currentDownloadFileData.fileUrl,
                        currentDownloadFileData.localFilePath, currentDownloadFileData.progressCallback,
                        currentDownloadFileData.doneCallback, currentDownloadFileData.errorCallback));
                }
                else if (bundlesToDownloadList != null && bundlesToDownloadList.Count > 0)
                {
                    StartDownloadAssets(bundlesToDownloadList);
                }
            }
            else
            {
                OnManagerNotReadyToUse("Retry");
            }
        }

        public void PrepareList(
            List<AssetBundlesGroupsTypes> assetBundlesGroupsTypesList = null)
        {
            restoredFromEmbedded = false;

            ResetCurrentDownloadFileData();
            ResetBundlesToDownloadList();

            if (assetBundlesGroupsTypesList == null)
            {
                assetBundlesGroupTypesListToUpdate = new List<AssetBundlesGroupsTypes>();
                assetBundlesGroupTypesListToUpdate.Clear();
                for (int i = 0; i < 512; i++)
                {
                    if (System.Enum.IsDefined(typeof(AssetBundlesGroupsTypes), i))
                    {
                        assetBundlesGroupTypesListToUpdate.Add((AssetBundlesGroupsTypes) i);
                    }
                }
            }
            else
            {
                assetBundlesGroupTypesListToUpdate = assetBundlesGroupsTypesList;
            }
        }

        public virtual IEnumerator DownloadList(
            List<AssetBundlesGroupsTypes> assetBundlesGroupsTypesList = null,
            bool startDownloadFile = true)
        {
            if (IsReadyToUse())
            {
                OnDownloadStarted(AssetBundlesManagerAbstract.DownloadType.LIST);

                SetState(AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_START);

                PrepareList(assetBundlesGroupsTypesList);

                SetState(AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_READY);

                if (startDownloadFile)
                {
                    SetState(AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_IN_PROGRESS);
                    string assetBundleListSourceLocation =
                        this.abSettings.serverAssetBundlesListLocation(AssetBundlesTarget.Android);
                    yield return StartCoroutine(DownloadFile(this.abSettings.listFileName,
                        assetBundleListSourceLocation,
                        null, null, ListDownloadDoneCallback, ListDownloadErrorCallback));
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;

                OnManagerNotReadyToUse("DownloadList");
            }
        }

        public List<AssetBundlesGroupsTypes> GetAssetBundlesGroupsTypeListToUpdate()
        {
            return assetBundlesGroupTypesListToUpdate;
        }

        private void ListDownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes)
        {
            DebugLog("AssetBundlesManager:ListDownloadDoneCallback");

            sDownloaded = abUtils.StringDecrypt(sDownloaded);

            AssetBundlesList downloadedList = null;
            try
            {
                downloadedList = JsonUtility.FromJson<AssetBundlesList>(sDownloaded);
                UpdateAssetBundlesRMS(downloadedList);
            }
            catch (System.Exception e)
            {
                DebugLog("Error parsing response for resource API Call - exception: " + e);
                SetState(AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_ERROR);
                OnCommunicationError(AssetBundlesManagerAbstract.DownloadType.LIST, -1, "parsingError");
            }
        }

        private void ListDownloadErrorCallback(string fileName, int responseCode, string errorMessage)
        {
            DebugLog("AssetBundlesManager:ListDownloadDoneCallback: responseCode=" + responseCode +
                     ", errorMessage=" + errorMessage);
            OnCommunicationError(AssetBundlesManagerAbstract.DownloadType.LIST, responseCode, errorMessage);
        }

        public bool WasRestoredFromEmbedded()
        {
            return restoredFromEmbedded;
        }

        public AssetBundlesListElement GetRMSAssetBundlesListElement(AssetBundlesGroupsTypes groupType)
        {
            return abRMS.FindListElement(groupType);
        }

        public void UpdateAssetBundlesRMS(AssetBundlesList downloadedList)
        {
            DebugLog("AssetBundlesManager:UpdateAssetBundlesRMS");

            if (IsReadyToUse())
            {
                bool bNeedToSaveRMS = false;

                if (downloadedList != null)
                {
                    LoadAssetBundlesEmbeddedList();

                    foreach (AssetBundlesGroupsTypes groupType in assetBundlesGroupTypesListToUpdate)
                    {
                        AssetBundlesListElement myListElement = abRMS.FindListElement(groupType);
                        if (myListElement == null)
                        {
                            bNeedToSaveRMS = true;
                            myListElement = new AssetBundlesListElement(groupType);
                            abRMS.resources.Add(myListElement);
                        }

                        AssetBundlesListElement downloadedListElement = downloadedList.FindListElement(groupType);
                        if (downloadedListElement != null &&
                            myListElement.assets_hash != downloadedListElement.assets_hash)
                        {
                            // The Assets Group was updated on the Server
                            bNeedToSaveRMS = true;

                            //Update all the information from the group
                            myListElement.address = downloadedListElement.address;
                            myListElement.assets_hash = downloadedListElement.assets_hash;

                            if (myListElement.assets != null)
                            {
                                bool isGroupWithDependencies =
                                    abSpecificData.IsGroupWithDependencies(myListElement.type);
                                AssetBundlesListElement extListElement =
                                    abEmbeddedList != null ? abEmbeddedList.FindListElement(groupType) : null;
                                AssetBundlesListElementAsset pElement = null;
                                AssetBundlesListElementAsset extListElement_asset = null;

                                // Delete from RMS not used or not updated assets that are not embedded
                                for (int i = myListElement.assets.Count - 1; i >= 0; i--)
                                {
                                    if (myListElement.assets[i].loc != AssetBundleLocation.EMBEDDED)
                                    {
                                        pElement = downloadedListElement != null
                                            ? downloadedListElement.FindListElementAsset(myListElement.assets[i].name)
                                            : null;
                                        if (pElement == null)
                                        {
                                            // Asset deleted from the group, so delete from RMS and delete file if needed
                                            if (myListElement.assets[i].loc == AssetBundleLocation.DOWNLOADED)
                                            {
                                                if (isGroupWithDependencies)
                                                {
                                                    myListElement.assets[i].UnloadAssetBundle();
                                                    DeleteBundleFile(
                                                        abSettings.rmsGroupVersionLocation(abRMS.version,
                                                            myListElement.type),
                                                        myListElement.assets[i].name);
                                                    myListElement.assets[i].loc = AssetBundleLocation.NONE;
                                                }
                                                else
                                                {
                                                    myListElement.assets[i].loc = AssetBundleLocation.DOWNLOADED_OLD;
                                                }
                                            }
                                            else if (myListElement.assets[i].loc == AssetBundleLocation.TO_DOWNLOAD)
                                            {
                                                // The asset was not downloaded, so it was on the red quadrant and needs to be taken out
                                                myListElement.assets[i].loc = AssetBundleLocation.NONE;
                                            }

                                            if (myListElement.assets[i].loc == AssetBundleLocation.NONE)
                                            {
                                                // In this case restore from original definition
                                                extListElement_asset = extListElement != null
                                                    ? extListElement.FindListElementAsset(myListElement.assets[i].name)
                                                    : null;

                                                // if it is not embedded on the app, then remove it from the RMSList
                                                if (extListElement_asset != null &&
                                                    extListElement_asset.loc == AssetBundleLocation.EMBEDDED)
                                                {
                                                    myListElement.assets[i].CopyFrom(extListElement_asset);
                                                    restoredFromEmbedded = true;
                                                }
                                                else
                                                {
                                                    myListElement.assets.RemoveAt(i);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // add new assets
                            if (downloadedListElement.assets != null)
                            {
                                AssetBundlesListElementAsset downloadedListElement_byName = null;
                                for (int i = 0; i < downloadedListElement.assets.Count; i++)
                                {
                                    downloadedListElement_byName =
                                        myListElement.FindListElementAsset(downloadedListElement.assets[i].name);
                                    if (downloadedListElement_byName == null)
                                    {
                                        bNeedToSaveRMS = true;

                                        downloadedListElement_byName =
                                            new AssetBundlesListElementAsset(downloadedListElement.assets[i]);
                                        downloadedListElement_byName.loc = AssetBundleLocation.TO_DOWNLOAD;
                                        myListElement.assets.Add(downloadedListElement_byName);
                                    }
                                    else
                                    {
                                        if (AreDifferent(downloadedListElement_byName,
                                            downloadedListElement.assets[i]))
                                        {
                                            // The asset could exists in the RMS but with an older version that needs to be updated, so...
                                            bNeedToSaveRMS = true;

                                            // First of all: Remove old file and set status as no file
                                            downloadedListElement_byName.UnloadAssetBundle();
                                            // Copy and set to be downloaded
                                            downloadedListElement_byName.CopyFrom(downloadedListElement.assets[i]);
                                            downloadedListElement_byName.loc = AssetBundleLocation.TO_DOWNLOAD;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (bNeedToSaveRMS)
                {
                    SaveAssetBundlesRMS();
                    bNeedToSaveRMS = false;
                }

                SetState(AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_DONE);

                OnDownloadFinished(AssetBundlesManagerAbstract.DownloadType.LIST);
            }
            else
            {
                OnManagerNotReadyToUse("UpdateAssetBundlesRMS");
            }
        }

        private bool AreDifferent(AssetBundlesListElementAsset pElement1, AssetBundlesListElementAsset pElement2)
        {
            bool bResult = false;
            if (pElement1 == null || pElement2 == null)
            {
                bResult = pElement1 != pElement2;
            }
            else
            {
                if (string.IsNullOrEmpty(pElement1.data_hash) || string.IsNullOrEmpty(pElement2.data_hash))
                {
                    bResult = pElement1.hash != pElement2.hash;
                }
                else if (pElement1.data_hash != pElement2.data_hash)
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        public bool CheckGroupIntegrity(AssetBundlesGroupsTypes groupType)
        {
            bool bResult = true;

            AssetBundlesListElement element = abRMS.FindListElement(groupType);
            if (element != null && element.assets != null)
            {
                for (int i = 0; i < element.assets.Count; i++)
                {
                    if (element.assets[i].loc == AssetBundleLocation.TO_DOWNLOAD ||
                        element.assets[i].loc == AssetBundleLocation.NONE)
                    {
                        bResult = false;
                    }
                }
            }

            return bResult;
        }

        public void RestoreGroupFromEmbedded(AssetBundlesGroupsTypes groupType, bool saveIfChanged,
            bool keepDownloadedInfo)
        {
            LoadAssetBundlesEmbeddedList();

            AssetBundlesListElement rmsListElement = abRMS.FindListElement(groupType);
            AssetBundlesListElement extListElement = abEmbeddedList.FindListElement(groupType);
            bool bSomethingChanged = false;

            // First of all, clean, empty the RMS
            if (!keepDownloadedInfo && rmsListElement != null && rmsListElement.assets != null &&
                rmsListElement.assets.Count > 0)
            {
                for (int i = 0; i < rmsListElement.assets.Count; i++)
                {
                    if (rmsListElement.assets[i].IsDownloaded())
                    {
                        DeleteBundleFile(abSettings.rmsGroupVersionLocation(abRMS.version, rmsListElement.type),
                            rmsListElement.assets[i].name);
                    }
                }

                rmsListElement.assets.Clear();
                rmsListElement.UpdateAssetsHash(abUtils);
                bSomethingChanged = true;
            }

            // restore embedded from extListElement
            if (extListElement != null && extListElement.assets != null && extListElement.assets.Count > 0)
            {
                if (rmsListElement == null)
                {
                    rmsListElement = new AssetBundlesListElement(extListElement.type);
                    abRMS.resources.Add(rmsListElement);
                }

                for (int i = 0; i < extListElement.assets.Count; i++)
                {
                    AssetBundlesListElementAsset myElement = rmsListElement.FindListElementAsset(extListElement.assets[i].name);
                    if (myElement == null)
                    {
                        myElement = new AssetBundlesListElementAsset(extListElement.assets[i]);
                        rmsListElement.assets.Add(myElement);
                    }
                    else
                    {
                        if (myElement.IsDownloaded())
                        {
                            myElement.UnloadAssetBundle();
                            DeleteBundleFile(abSettings.rmsGroupVersionLocation(abRMS.version, rmsListElement.type),
                                myElement.name);
                        }

                        myElement.CopyFrom(extListElement.assets[i]);
                    }

                    myElement.assetBundle = null;
                }

                rmsListElement.assets_hash = extListElement.assets_hash;
                bSomethingChanged = true;
            }

            if (saveIfChanged && bSomethingChanged)
            {
                SaveAssetBundlesRMS();
            }
        }

        public AssetBundleToDownload GetAssetBundleToDownload(string assetBundleName,
            AssetBundlesGroupsTypes groupType = AssetBundlesGroupsTypes.UNASSIGNED)
        {
            AssetBundleToDownload bundle = null;
            bool bFinishSearch = false;

            if (abRMS.resources != null)
            {
                for (int i = 0; i < abRMS.resources.Count && !bFinishSearch; i++)
                {
                    if (groupType == AssetBundlesGroupsTypes.UNASSIGNED || abRMS.resources[i].type == groupType)
                    {
                        if (abRMS.resources[i].assets != null)
                        {
                            for (int j = 0; j < abRMS.resources[i].assets.Count && !bFinishSearch; j++)
                            {
                                if (abRMS.resources[i].assets[j].name == assetBundleName)
                                {
                                    bFinishSearch = true;
                                    if (abRMS.resources[i].assets[j].loc == AssetBundleLocation.TO_DOWNLOAD)
                                    {
                                        bundle = new AssetBundleToDownload(abRMS.resources[i].type,
                                            abRMS.resources[i].address, abRMS.resources[i].assets[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return bundle;
        }


        private ulong GetBundlesListSizeOnDisk(List<AssetBundleToDownload> bundlesList)
        {
            ulong totalSizeToDownload = 0;

            if (bundlesList != null && bundlesList.Count > 0)
            {
                for (int i = 0; i < bundlesList.Count; i++)
                {
                    if (bundlesList[i].elementAsset != null)
                    {
                        totalSizeToDownload += (ulong) bundlesList[i].elementAsset.size;
                    }
                }
            }

            return totalSizeToDownload;
        }

        public void StartDownloadAllAssetsFromGroup(AssetBundlesGroupsTypes groupType)
        {
            DebugLog("AssetBundlesManager:StartDownloadAllAssetsFromGroup");

            if (IsReadyToUse())
            {
                List<AssetBundleToDownload> bundlesList = GetBundlesListToDownload(groupType);
                StartDownloadAssets(bundlesList);
            }
            else
            {
                OnManagerNotReadyToUse("StartDownloadAllAssetsFromGroup");
            }
        }

        public List<AssetBundleToDownload> GetBundlesListToDownload(AssetBundlesGroupsTypes groupType)
        {
            List<AssetBundleToDownload> bundlesList = new List<AssetBundleToDownload>();
            bundlesList.Clear();

            AssetBundlesListElement list = abRMS.FindListElement(groupType);
            if (list != null && list.assets != null)
            {
                for (int i = 0; i < list.assets.Count; i++)
                {
                    if (list.assets[i].loc == AssetBundleLocation.TO_DOWNLOAD)
                    {
                        bundlesList.Add(new AssetBundleToDownload(list.type, list.address, list.assets[i]));
                    }
                }
            }

            return bundlesList;
        }

        public void StartDownloadAssets(List<AssetBundleToDownload> bundlesList)
        {
            DebugLog("AssetBundlesManager:StartDownloadAssets");

            if (IsReadyToUse())
            {
                OnDownloadStarted(AssetBundlesManagerAbstract.DownloadType.ASSET_BUNDLE);

                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_START);

                bundlesToDownloadList = bundlesList;

                if (bundlesToDownloadList != null && bundlesToDownloadList.Count > 0)
                {
                    for (int i = bundlesToDownloadList.Count - 1; i >= 0; i--)
                    {
                        if (bundlesToDownloadList[i].elementAsset == null ||
                            bundlesToDownloadList[i].elementAsset.loc != AssetBundleLocation.TO_DOWNLOAD)
                        {
                            bundlesToDownloadList.RemoveAt(i);
                        }
                    }
                }

                bundlesDownloadProgress.Init(GetBundlesListSizeOnDisk(bundlesToDownloadList));

                StartDownloadBundleFromList();
            }
            else
            {
                OnManagerNotReadyToUse("StartDownloadAssets");
            }
        }

        private void StartDownloadBundleFromList()
        {
            ResetCurrentDownloadFileData();

            if (bundlesToDownloadList == null || bundlesToDownloadList.Count == 0)
            {
                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_DONE);
                OnDownloadFinished(AssetBundlesManagerAbstract.DownloadType.ASSET_BUNDLE);
                ResetBundlesToDownloadList();
                return;
            }

            bundlesDownloadProgress.totalRemaining = GetBundlesListSizeOnDisk(bundlesToDownloadList);
            bundlesDownloadProgress.currentFileDownloaded = 0;

            ulong availableSpace = abUtils.GetAvailableSpace();
            if (bundlesDownloadProgress.totalRemaining + abSettings.minDiskSpaceBuffer() >= availableSpace)
            {
                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_DISK_SPACE_ERROR);
                OnNotEnoughDiskSpace(
                    bundlesDownloadProgress.totalRemaining + abSettings.minDiskSpaceBuffer() - availableSpace);
            }
            else if (abUtils.InternetReachability())
            {
                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_IN_PROGRESS);
                currentBundleToDownload = bundlesToDownloadList[0];
                bundlesToDownloadList.RemoveAt(0);
                string bundleSourceLocation = string.IsNullOrEmpty(currentBundleToDownload.address)
                    ? abSettings.groupPlatformServerLocation(AssetBundlesTarget.Android, currentBundleToDownload.type)
                    : currentBundleToDownload.address;
                string bundleDestinationLocation =
                    abSettings.rmsGroupVersionLocation(abSettings.currentVersion(), currentBundleToDownload.type);
                StartCoroutine(DownloadFile(currentBundleToDownload.elementAsset.name, bundleSourceLocation,
                    bundleDestinationLocation, BundleDownloadProgressCallback, BundleDownloadDoneCallback,
                    BundleDownloadErrorCallback));
            }
            else
            {
                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR);
                BundleDownloadErrorCallback(bundlesToDownloadList[0].elementAsset.name,
                    abUtils.NoInternetReachabilityErrorCode(), string.Empty);
            }
        }

        public virtual bool CheckUserConsent()
        {
            if (!ignoreWaitingForUserConfirmationToUseMobileData && abUtils.InternetReachabilityViaMobileData() &&
                waitingForUserConfirmationToUseMobileData)
            {
                List<AssetBundleToDownload> bundlesList =
                    GetBundlesListToDownload(AssetBundlesGroupsTypes.MANDATORY);
                ulong totalSizeToDownload = GetBundlesListSizeOnDisk(bundlesList);
                if (totalSizeToDownload > (ulong) (AssetBundlesManager.Instance.sizeOfAssetForUserConsent * 1000000))
                {
                    // At this point we want to check if it is between the range set on inspector and if it is the case, wait for user confirmation.
                    SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING);
                    OnWaitingForUserConfirmationToUseMobileData(totalSizeToDownload);
                    return true;
                }

                return false;
            }

            return false;
        }

        public void BundleDownloadProgressCallback(string fileName, float fProgress, ulong nBytes)
        {
            bundlesDownloadProgress.currentFileDownloaded = currentDownloadedSize;
            OnDownloadProgress(AssetBundlesManagerAbstract.DownloadType.ASSET_BUNDLE, nBytes);
        }

        public void BundleDownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes)
        {
            bundlesDownloadProgress.currentFileDownloaded = currentDownloadedSize;
            OnDownloadProgress(AssetBundlesManagerAbstract.DownloadType.ASSET_BUNDLE, nBytes);

            string bundleDestinationLocation =
                abSettings.rmsGroupVersionLocation(abSettings.currentVersion(), currentBundleToDownload.type);
            string bundleFileName = Path.Combine(bundleDestinationLocation, currentBundleToDownload.elementAsset.name);

            string fileMD5 = abUtils.GetFileMD5(bundleFileName);
            if (fileMD5 != currentBundleToDownload.elementAsset.hash)
            {
                abUtils.DeleteFile(bundleFileName);
                bundlesToDownloadList.Insert(0, currentBundleToDownload);
                SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_FILE_HASH_ERROR);
                OnWrongHashForDownloadedBundle(currentBundleToDownload);
                currentBundleToDownload = null;
            }
            else
            {
                bool isAssetBundleVersionAndBuildTargetCorrect = true;
                if (checkAssetBundleVersionAndBuildTargetOnDownload)
                {
                    isAssetBundleVersionAndBuildTargetCorrect = CheckAssetBundleVersionAndBuild(bundleFileName);
                }

                if (!isAssetBundleVersionAndBuildTargetCorrect)
                {
                    abUtils.DeleteFile(bundleFileName);
                    bundlesToDownloadList.Insert(0, currentBundleToDownload);
                    SetState(AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR);
                    OnWrongVersionOrBuildTargetForDownloadedBundle(currentBundleToDownload);
                    currentBundleToDownload = null;
                }
                else
                {
                    currentBundleToDownload.elementAsset.loc = AssetBundleLocation.DOWNLOADED;
                    SaveAssetBundlesRMS();
                    StartDownloadBundleFromList();
                }
            }
        }

        public void BundleDownloadErrorCallback(string fileName, int responseCode, string errorMessage)
        {
            OnCommunicationError(AssetBundlesManagerAbstract.DownloadType.ASSET_BUNDLE, responseCode, errorMessage);
        }

        public bool CheckAssetBundleVersionAndBuild(string bundleFullName)
        {
            bool bResult = true;
            AssetBundle assetBundle = null;
            try
            {
                assetBundle = AssetBundle.LoadFromFile(bundleFullName);
                if (assetBundle != null)
                {
                    assetBundle.Unload(true);
                }
                else
                {
                    bResult = false;
                }
            }
            catch (System.Exception e)
            {
                bResult = false;
                DebugLog("AssetBundlesManager:CheckAssetBundleVersionAndBuild(" + bundleFullName + ") -> ERROR:" + e);
            }

            return bResult;
        }

        //////////////////////////////////////////////////////////////////
        // RMSBundle Methods
        //////////////////////////////////////////////////////////////////
        private void ClearRMS()
        {
            if (abRMS != null)
            {
                UnloadAllBundles();

                abRMS = null;
            }
        }

        public void UnloadAllBundles()
        {
            if (abRMS != null)
            {
                abRMS.UnloadAllLoadedAssetBundles();
            }
        }

        public void UnloadAllBundlesFromGroup(AssetBundlesGroupsTypes groupType)
        {
            if (abRMS != null)
            {
                AssetBundlesListElement currentList = abRMS.FindListElement(groupType);
                if (currentList != null)
                {
                    abRMS.UnloadAllLoadedAssetBundles(currentList);
                }
            }
        }

        public void UnloadAllBundlesFromGroup(string assetBundleName)
        {
            if (this.abRMS != null && abRMS.resources != null && abRMS.resources.Count > 0 &&
                !string.IsNullOrEmpty(assetBundleName))
            {
                for (int i = 0; i < abRMS.resources.Count; i++)
                {
                    AssetBundlesListElementAsset assetBundleDetail =
                        abRMS.resources[i].FindListElementAsset(assetBundleName);
                    if (assetBundleDetail != null)
                    {
                        assetBundleDetail.UnloadAssetBundle();
                        break;
                    }
                }
            }
        }

        protected AssetBundlesListElementAsset GetAssetBundleElement(string assetBundleName, bool bLoad = true)
        {
            for (int i = 0; i < abRMS.resources.Count; i++)
            {
                if (abRMS.resources[i].assets != null)
                {
                    for (int j = 0; j < abRMS.resources[i].assets.Count; j++)
                    {
                        if (abRMS.resources[i].assets[j].name == assetBundleName)
                        {
                            if (bLoad && abRMS.resources[i].assets[j].assetBundle == null)
                            {
                                if (abSpecificData.IsGroupWithDependencies(abRMS.resources[i].type))
                                {
                                    LoadAllAssetBundleFromGroup(abRMS.resources[i].type);
                                }
                                else
                                {
                                    abRMS.resources[i].assets[j].LoadAssetBundle(AssetBundlesTarget.Android,
                                        abRMS.resources[i].type, abSettings);
                                }
                            }

                            return abRMS.resources[i].assets[j];
                        }
                    }
                }
            }

            return null;
        }

        private IEnumerator GetAssetBundleElementAsync(string assetBundleName, bool bLoad = true)
        {
            AssetBundlesListElementAsset result = null;
            bool bFounded = false;
            for (int i = 0; i < abRMS.resources.Count; i++)
            {
                if (abRMS.resources[i].assets != null)
                {
                    for (int j = 0; j < abRMS.resources[i].assets.Count; j++)
                    {
                        if (abRMS.resources[i].assets[j].name == assetBundleName)
                        {
                            if (bLoad && abRMS.resources[i].assets[j].assetBundle == null)
                            {
                                if (abSpecificData.IsGroupWithDependencies(abRMS.resources[i].type))
                                {
                                    yield return
                                        LoadAllAssetBundleFromGroupAsync(abRMS.resources[i].type);
                                }
                                else
                                {
                                    yield return
                                        abRMS.resources[i].assets[j].LoadAssetBundleAsync(
                                            AssetBundlesTarget.Android,
                                            abRMS.resources[i].type, abSettings);
                                }
                            }

                            result = abRMS.resources[i].assets[j];
                            bFounded = true;
                            break;
                        }
                    }

                    if (bFounded)
                    {
                        break;
                    }
                }
            }

            yield return result;
        }

        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            AssetBundlesListElementAsset lastBundle = GetAssetBundleElement(assetBundleName, true);
            if (lastBundle != null)
            {
                return lastBundle.assetBundle;
            }

            return null;
        }

        public IEnumerator GetAssetBundleAsync(string assetBundleName)
        {
            AssetBundle bundleResult = null;
            AssetBundlesListElementAsset lastBundle = null;

            yield return RunAndGet<AssetBundlesListElementAsset>(
                GetAssetBundleElementAsync(assetBundleName, true), (AssetBundlesListElementAsset output) =>
                {
                    lastBundle = output;
                });

            if (lastBundle != null)
            {
                bundleResult = lastBundle.assetBundle;
            }

            yield return bundleResult;
        }

        public bool LoadAllAssetBundleFromGroup(AssetBundlesGroupsTypes groupType)
        {
            bool bAllOk = true;

            AssetBundlesListElement currentGroup = abRMS.FindListElement(groupType);

            if (currentGroup != null)
            {
                if (abSpecificData.IsGroupWithDependencies(groupType))
                {
                    for (int i = 0; i < currentGroup.assets.Count; i++)
                    {
                        if (!currentGroup.assets[i].IsAvailable())
                        {
                            bAllOk = false;
                            break;
                        }
                    }
                }

                if (bAllOk)
                {
                    for (int i = 0; i < currentGroup.assets.Count; i++)
                    {
                        if (currentGroup.assets[i].assetBundle == null)
                        {
                            currentGroup.assets[i].LoadAssetBundle(AssetBundlesTarget.Android, currentGroup.type,
                                abSettings);
                        }
                    }
                }
            }

            return bAllOk;
        }


        public IEnumerator LoadAllAssetBundleFromGroupAsync(AssetBundlesGroupsTypes groupType)
        {
            bool allOK = true;

            AssetBundlesListElement currentGroup = abRMS.FindListElement(groupType);

            if (currentGroup != null)
            {
                if (abSpecificData.IsGroupWithDependencies(groupType))
                {
                    for (int i = 0; i < currentGroup.assets.Count; i++)
                    {
                        if (!currentGroup.assets[i].IsAvailable())
                        {
                            allOK = false;
                            break;
                        }
                    }
                }

                if (allOK)
                {
                    for (int i = 0; i < currentGroup.assets.Count; i++)
                    {
                        if (currentGroup.assets[i].assetBundle == null)
                        {
                            yield return currentGroup.assets[i].LoadAssetBundleAsync(AssetBundlesTarget.Android,
                                currentGroup.type,
                                abSettings);
                        }
                    }
                }
            }

            yield return allOK;
        }

        public T LoadAsset<T>(string assetName, AssetBundlesListElementAsset assetBundleElement) where T : UnityEngine.Object
        {
            T resultObject;

            if (assetBundleElement != null)
            {
                // to make sure that is loaded with dependencies
                GetAssetBundleElement(assetBundleElement.name);
            }

            if (assetBundleElement != null && assetBundleElement.assetBundle != null)
            {
                resultObject = assetBundleElement.assetBundle.LoadAsset<T>(assetName);

                return resultObject;
            }

            return default(T);
        }

        public IEnumerator LoadAssetAsync<T>(string assetName, AssetBundlesListElementAsset assetBundleElement)
            where T : UnityEngine.Object
        {
            T resultObject = default(T);

            // to make sure that is loaded with dependencies
            yield return GetAssetBundleElementAsync(assetBundleElement.name);

            if (assetBundleElement.assetBundle == null)
            {
                yield return resultObject;
                yield break;
            }

            AssetBundleRequest assetLoadRequest = assetBundleElement.assetBundle.LoadAssetAsync<T>(assetName);
            yield return assetLoadRequest;

            if (assetLoadRequest.asset != null)
            {
                resultObject = assetLoadRequest.asset as T;
            }

            yield return resultObject;
        }

        public T LoadAsset<T>(string assetName, string assetBundleName) where T : UnityEngine.Object
        {
            T resultObject;
            AssetBundlesListElementAsset assetBundleElement = GetAssetBundleElement(assetBundleName);

            resultObject = this.LoadAsset<T>(assetName, assetBundleElement);

            return resultObject;
        }

        public IEnumerator LoadAssetAsync<T>(string assetName, string assetBundleName) where T : UnityEngine.Object
        {
            T resultObject = default(T);

            AssetBundlesListElementAsset assetBundleElement = null;

            yield return RunAndGet<AssetBundlesListElementAsset>(
                GetAssetBundleElementAsync(assetBundleName, true), (AssetBundlesListElementAsset output) =>
                {
                    assetBundleElement = output;
                });

            if (assetBundleElement != null)
            {
                yield return RunAndGet<T>(
                    LoadAssetAsync<T>(assetName, assetBundleElement),
                    (T output) => { resultObject = output; });
            }

            yield return resultObject;
        }

        public T LoadAsset<T>(string assetName, AssetBundlesGroupsTypes groupType) where T : UnityEngine.Object
        {
            T resultObject;

            AssetBundlesListElement currentGroup = abRMS.FindListElement(groupType);

            if (currentGroup != null && currentGroup.assets != null)
            {
                for (int i = 0; i < currentGroup.assets.Count; i++)
                {
                    resultObject = this.LoadAsset<T>(assetName, currentGroup.assets[i]);

                    if (resultObject != null)
                    {
                        return resultObject;
                    }
                }
            }

            return default(T);
        }

        public IEnumerator LoadAssetAsync<T>(string assetName, AssetBundlesGroupsTypes groupType)
            where T : UnityEngine.Object
        {
            T resultObject = default(T);

            AssetBundlesListElement pAssetBundlesListElement = abRMS.FindListElement(groupType);

            if (pAssetBundlesListElement != null && pAssetBundlesListElement.assets != null)
            {
                for (int i = 0; i < pAssetBundlesListElement.assets.Count; i++)
                {
                    yield return RunAndGet<T>(
                        LoadAssetAsync<T>(assetName, pAssetBundlesListElement.assets[i]),
                        (T output) => { resultObject = output; });

                    if (resultObject != null)
                    {
                        break;
                    }
                }
            }

            yield return resultObject;
        }

        public string GetScenePath(string sceneName, string assetBundleName)
        {
            string[] scenePath = null;

            AssetBundle bundle = AssetBundlesManager.Instance.GetAssetBundle(assetBundleName);
            if (bundle != null)
            {
                scenePath = bundle.GetAllScenePaths();
            }

            string selectedScenePath = string.Empty;
            if (scenePath != null)
            {
                foreach (string path in scenePath)
                {
                    if (path.Contains(sceneName + ".unity"))
                    {
                        selectedScenePath = path;
                        break;
                    }
                }
            }

            return selectedScenePath;
        }

        public IEnumerator GetScenePathAsync(string sceneName, string assetBundleName)
        {
            string selectedScenePath = null;
            string[] scenePath = null;
            {
                AssetBundle bundle = null;

                yield return RunAndGet<AssetBundle>(
                    AssetBundlesManager.Instance.GetAssetBundleAsync(assetBundleName),
                    (AssetBundle output) => { bundle = output; });

                if (bundle != null)
                {
                    scenePath = bundle.GetAllScenePaths();
                }
            }
            if (scenePath != null)
            {
                foreach (string path in scenePath)
                {
                    if (path.Contains(sceneName + ".unity"))
                    {
                        selectedScenePath = path;
                        break;
                    }
                }
            }

            yield return selectedScenePath;
        }

        public bool LoadScene(string scenePath)
        {
            bool bResult = false;
            if (!string.IsNullOrEmpty(scenePath))
            {
                SceneManager.LoadScene(scenePath);
                bResult = true;
            }

            return bResult;
        }

        public AsyncOperation LoadSceneAsync(string scenePath)
        {
            AsyncOperation aSync = null;
            if (!string.IsNullOrEmpty(scenePath))
            {
                aSync = SceneManager.LoadSceneAsync(scenePath);
                aSync.allowSceneActivation = false; //We will activate it when we have finished LoadingManager tasks
            }

            return aSync;
        }

        //////////////////////////////////////////////////////////////////
        // Structs
        //////////////////////////////////////////////////////////////////
        private struct DownloadFileData
        {
            public string name;
            public string fileUrl;
            public string localFilePath;
            public AssetBundlesManagerAbstract.DownloadProgressCallback progressCallback;
            public AssetBundlesManagerAbstract.DownloadDoneCallback doneCallback;
            public AssetBundlesManagerAbstract.DownloadErrorCallback errorCallback;

            public void Set(string sName, string sFileUri, string sLocalFilePath,
                AssetBundlesManagerAbstract.DownloadProgressCallback dProgressCallback,
                AssetBundlesManagerAbstract.DownloadDoneCallback dDoneCallback,
                AssetBundlesManagerAbstract.DownloadErrorCallback dErrorCallback)
            {
                name = sName;
                fileUrl = sFileUri;
                localFilePath = sLocalFilePath;
                progressCallback = dProgressCallback;
                doneCallback = dDoneCallback;
                errorCallback = dErrorCallback;
            }
        }

        private struct DownloadProgress
        {
            public ulong totalStart;
            public ulong totalRemaining;
            public ulong currentFileDownloaded;

            public void Init(ulong nTotalStart)
            {
                totalStart = nTotalStart;
                totalRemaining = totalStart;
                currentFileDownloaded = 0;
            }
        }
    }
}
