/*
 * Drives the loading screen. On start it shows cycling images if an asset download has already
 * begun, or otherwise instantiates the splash UI under this rect. LoadSequence runs a
 * LoadingSequence as a coroutine, and Update copies its 0–100 progress to the bar each frame.
 * CanEnd shows the final status, drops the sequence and deactivates the object, which also runs
 * OnDisable. OnEnable and OnDisable show and hide the loading camera and send matching start and
 * end onboarding events.
 */
using UnityEngine;
using PELDENOR.AssetBundles;
using UnityEngine.Video;

public class LoadingScreen : MonoBehaviour
{
    public Gfx2DMesh_Text loadingStatusText;
    public UIProgressBar loadingProgressBar;
    public GameApp gameAppPrefab;
    public AssetBundleCycleImages cycleImages;
    public GameObject splashScreenUIComponents;
    public AudioClipComponent audioClipComponent;
    public PadCollectorComponent padCollector;
    Gfx2DRect splashScreenUI;
    LoadingSequence m_sequence;

    void Start()
    {
        if(AssetBundlesManager.downloadAssetStarted)
        {
            cycleImages.gameObject.SetActive(true);
            cycleImages.StartAnimation();
        }
        else
        {
            cycleImages.gameObject.SetActive(false);

            // The splash UI belongs to this screen and is destroyed in OnDestroy.
            splashScreenUI = Instantiate(splashScreenUIComponents).GetComponent<Gfx2DRect>();
            splashScreenUI.SetParent(GetComponent<Gfx2DRect>());
            splashScreenUI.RefreshLayout();
        }

        SetVisual(0, "Loading data...");
        
        padCollector.Apply();
        GetComponent<Gfx2DRect>().RefreshLayout();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (m_sequence != null)
        {
            SetVisual(m_sequence.Progress());
        }
    }

    void OnDestroy()
    {
        if(splashScreenUI != null)
        {
            Util.Destroy(splashScreenUI);
            splashScreenUI = null;
        }
    }

    public void OnEnable()
    {
        Onboarding.SendStartOnboardingEvent(21, "Downloading Data");
        UICamera.Instance.loadingScreenCamera.gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        UICamera.Instance.loadingScreenCamera.gameObject.SetActive(false);
        Onboarding.SendEndOnboardingEvent(21, "Downloading Data");
    }

    public void LoadSequence(LoadingSequence sequence)
    {
        // Only one sequence runs at a time; later calls are ignored until CanEnd clears it.
        if (m_sequence != null)
            return;

        m_sequence = sequence;
        StartCoroutine(m_sequence.SequenceFunction(this));
    }

    public void SetVisual(float _progress)
    {
        loadingProgressBar.SetValue(_progress);
    }

	public void SetVisual(float fProgress, string text)
	{
		loadingProgressBar.SetValue(fProgress);
		loadingStatusText.SetText(text);
	}

    public bool HadErrors()
    {
        // Requires a loaded sequence, so call this only after LoadSequence and before CanEnd
        // clears it.
        return m_sequence.HadErrors();
    }

    public bool CanEnd()
    {
        bool hadErrors = HadErrors();

        if (hadErrors)
        {
            // 100 matches the 0–100 scale that LoadingSequence.Progress reports.
            SetVisual(100, "Loading failed...");
        }
        else
        {
            SetVisual(100, "Finish loading...");
        }

        m_sequence = null;
        // Deactivating the object triggers OnDisable, which hides the loading camera and sends the
        // end event.
        gameObject.SetActive(false);

        return !hadErrors;
    }
}
