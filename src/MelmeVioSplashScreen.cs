/*
 * Runs the splash scene as a small state machine. Awake creates any missing server, analytics and
 * local-settings managers, and Start begins user init. Update polls the current state and advances
 * it: after a 0.5 second delay it waits for the asset bundle manager to be ready. The manager then
 * checks and downloads the mandatory bundles while progress is shown. Last, a coroutine loads the
 * main scene from a bundle. SetState runs each state's entry action, and Escape quits the app in
 * every state.
 */
using UnityEngine;
using System.Collections;
using PELDENOR.AssetBundles;

public class MelmeVioSplashScreen : Gfx2DComponent
{
	/// <summary>
	/// Update has no branch for LOADING_MAIN_SCENE, so in that state only the coroutine and the
	/// back key do anything.
	/// </summary>
	public enum ScreenState{
		FROM_START_APP,
		WAITING_FOR_ASSET_BUNDLE_MANAGER_TO_INIT,
		LOADING_MAIN_SCENE,
		CHECKING_MANDATORY_ASSET_BUNDLE
	}
	ScreenState titleScreenState = ScreenState.FROM_START_APP;
	protected ScreenState GetState { get { return titleScreenState; } }

	private AsyncOperation				m_pNextSceneLoad = null;

	public GameObject analyticsManagerPrefab;
	public GameObject localSettingsPrefab;
	public RequestManagerPlayer serverPrefab;
	public GameObject splashScreen;
	public UIProgressBar progressBar;
	private const string FIRST_RUN = "FirstRun";
	public Gfx2DMesh_Text downloadingProgressText;
	public AssetBundleCycleImages cycleImages;
	public AudioSource musicAudioSource;

	/// <summary>
	/// Counts down only in FROM_START_APP; once it reaches zero or below, Update moves on to
	/// waiting for the bundle manager.
	/// </summary>
	private float m_nDisableTimer = 0.5f;
	private static float m_fCooldownLeft = 0;
	/// <summary>
	/// Static, so the cycle animation starts at most once per run of the app, even if this scene is
	/// loaded again.
	/// </summary>
	private static bool cycleAnimStarted = false;
	//--------------------------------------------------------------------------------
	protected virtual void Awake()
	{
		progressBar.gameObject.SetActive(false);
		splashScreen.SetActive(true);
		m_nDisableTimer = 0.5f;
		if (RequestManagerPlayer.Instance == null)
		{
			Instantiate(serverPrefab);
		}
		// Each spawned manager is made persistent and then given OnInit followed by OnPostInit by
		// hand. Both steps are skipped when an instance already exists or no prefab is set.
		if (AnalyticsManager.Instance == null && analyticsManagerPrefab != null) 
		{
			GameObject analyticsObject = Instantiate(analyticsManagerPrefab);
			MelmeVio.Utils.PersistenceTracker.MakePersistent(analyticsObject, null);
			ManagerComponent analyticsManager = analyticsObject.GetComponent<ManagerComponent>();
			analyticsManager.OnInit();
			analyticsManager.OnPostInit();
		}
		if (LocalSettings.Instance == null && localSettingsPrefab != null) 
		{
			GameObject localSettingsObject = Instantiate(localSettingsPrefab);
			MelmeVio.Utils.PersistenceTracker.MakePersistent(localSettingsObject, null);
			ManagerComponent localSettingsManager = localSettingsObject.GetComponent<ManagerComponent>();
			localSettingsManager.OnInit();
			localSettingsManager.OnPostInit();
		}
	}

	protected virtual void Start()
	{
		RequestManagerPlayer.Instance.InitUser(true);
		SetState(ScreenState.FROM_START_APP);
	}

	//--------------------------------------------------------------------------------
	private void SetState(ScreenState newTitleScreenState)
	{
		titleScreenState = newTitleScreenState;
		// The new state is stored even when a forced update is pending, but its entry action is
		// skipped. Update can still advance the states, but no bundle check or scene load is
		// started.
		if (ErrorHandler.isForceUpdateNeeded) {
			return;
		}
		switch (newTitleScreenState) {
			case ScreenState.FROM_START_APP:
				AssetBundlesManager.SetAwakedFrom (ABAwakedFrom.SPLASH_SCENE);
				break;
			case ScreenState.WAITING_FOR_ASSET_BUNDLE_MANAGER_TO_INIT:
				if (AssetBundlesManager.Instance != null)
					AssetBundlesManager.Instance.UnloadAllBundlesFromGroup (AssetBundlesGroupsTypes.MANDATORY);
				break;
			case ScreenState.CHECKING_MANDATORY_ASSET_BUNDLE:
				// With bundles off, no manager, or nothing to check, this recurses straight into
				// LOADING_MAIN_SCENE. Otherwise Update polls the manager's CHECK_MANDATORY state
				// until it returns to ABG_IDLE.
				if (SystemSettings.UseAssetBundles && AssetBundlesManager.Instance != null && AssetBundlesManager.NeedToCheckMandatory ()) {
					AssetBundlesManager.Instance.SetGameState (PELDENOR.AssetBundles.ABGameStates.CHECK_MANDATORY);
				} else {
					SetState (ScreenState.LOADING_MAIN_SCENE);
				}
				break;
			case ScreenState.LOADING_MAIN_SCENE:
				StartCoroutine (LoadingMainSceneCoroutine ());
				break;
		}
	}

	//--------------------------------------------------------------------------------
	protected virtual void Update()
	{
		if (AssetBundlesManager.downloadAssetStarted && !cycleAnimStarted) {
			cycleAnimStarted = true;
			cycleImages.StartAnimation();
		}
		switch (GetState) {
			case ScreenState.FROM_START_APP:
				if (m_nDisableTimer > 0f)
				{
					m_nDisableTimer -= Time.deltaTime;
					if (m_nDisableTimer <= 0f)
					{
						SetState(ScreenState.WAITING_FOR_ASSET_BUNDLE_MANAGER_TO_INIT);
					}
				}
				CkeckBackBtnPressed ();
				break;
			case ScreenState.WAITING_FOR_ASSET_BUNDLE_MANAGER_TO_INIT:
				if (AssetBundlesManager.Instance != null && AssetBundlesManager.Instance.IsReadyToUse ()) {
					SetState (ScreenState.CHECKING_MANDATORY_ASSET_BUNDLE);
				}

				CkeckBackBtnPressed ();
				break;
			case ScreenState.CHECKING_MANDATORY_ASSET_BUNDLE:
				if (AssetBundlesManager.Instance != null) {
					if (AssetBundlesManager.Instance.GetGameState () == ABGameStates.ABG_IDLE) {
						SetState (ScreenState.LOADING_MAIN_SCENE);
					} else if (AssetBundlesManager.Instance.GetGameState () == ABGameStates.CHECK_MANDATORY) {
						ulong bundlesDownloadRemaining = AssetBundlesManager.Instance.GetBundlesDownloadRemaining ();
						ulong bundlesDownloadTotal = AssetBundlesManager.Instance.GetBundlesDownloadTotal ();
						// Clamps to zero when remaining exceeds total, since the unsigned
						// subtraction would otherwise wrap to a huge value. Example: total
						// 5,000,000 and remaining 2,000,000 give 3,000,000 downloaded, the text
						// 3.0/5.0Mb and a bar value of 60.
						ulong bundlesDownloaded = bundlesDownloadRemaining > bundlesDownloadTotal ? 0 : (bundlesDownloadTotal - bundlesDownloadRemaining);
						if (bundlesDownloadTotal > 0) {
							if (progressBar.gameObject.activeInHierarchy != true) {
								progressBar.gameObject.SetActive (true);
							}
							float bundlesDownloadTotalValue = bundlesDownloadTotal / 1000000f;
							float bundlesDownloadedValue = bundlesDownloaded / 1000000f;
							downloadingProgressText.SetText ("Downloading assets: " + bundlesDownloadedValue.ToString ("0.0") + "/" + bundlesDownloadTotalValue.ToString ("0.0") + "Mb");
							progressBar.SetValue (bundlesDownloaded / (float)bundlesDownloadTotal * 100f);
						} else {
							progressBar.SetValue (0);
						}
					}
				}
				CkeckBackBtnPressed ();
				break;
			default:
				CkeckBackBtnPressed ();
				break;
		}
	}

	public void CkeckBackBtnPressed(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}
	}

	private IEnumerator LoadingMainSceneCoroutine()
	{
		// Wait for asset bundle manager
		while (AssetBundlesManager.Instance == null || AssetBundlesManager.Instance.GetState () < AssetBundlesManagerAbstract.ABState.READY_TO_USE || !AssetBundlesManager.Instance.IsReadyToUse ()) {
			yield return null;
		}

		// Check mandatory group integrity
		if (!AssetBundlesManager.Instance.CheckGroupIntegrity (AssetBundlesGroupsTypes.MANDATORY)) {
			AssetBundlesManager.Instance.RestoreGroupFromEmbedded(AssetBundlesGroupsTypes.MANDATORY, true, false);
		}

		// get bundle data
		string scenePath = null;
		// Yielding RunAndGet resumes the coroutine only after the async lookup, whose result
		// reaches scenePath through the callback. If scenePath stays null, no load starts and the
		// splash screen stays up.
		yield return AssetBundlesManagerAbstract.RunAndGet(AssetBundlesManager.Instance.GetScenePathAsync("MainScene","main_bundle_scene"), ( string output) => {
			scenePath = output;
		});
		if (scenePath != null)
		{
			m_pNextSceneLoad = AssetBundlesManager.Instance.LoadSceneAsync(scenePath);
			m_pNextSceneLoad.allowSceneActivation = true;
		}
		else
		{
			Debug.LogError("We have no scene path");
		}
		yield return null;
	}
}
