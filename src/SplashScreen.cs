/*
 * Shows the splash UI, applies the pad collector, and counts down a 5-second timer each frame.
 * When the timer reaches zero it starts the camera's EndLoading coroutine once. Escape quits the
 * application and pauses the editor. The instantiated UI is destroyed with this object.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    public PadCollectorComponent padCollector;
    public AudioClipComponent audioClipComponent;
    public GameObject splashScreenUIComponents;

    float timer = 5;
    Gfx2DRect splashScreenUI;
    float animTime = 5;

    void Start ()
    {
        splashScreenUI = Instantiate(splashScreenUIComponents).GetComponent<Gfx2DRect>();
        splashScreenUI.SetParent(GetComponent<Gfx2DRect>());
        splashScreenUI.RefreshLayout();

        padCollector.Apply();
        animTime = timer;
    }

    void OnDestroy()
    {
        if(splashScreenUI != null)
        {
            Util.Destroy(splashScreenUI);
            splashScreenUI = null;
        }
    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            Debug.Break();
        }

        if (animTime > 0)
        {
            animTime -= Time.deltaTime;

            // The countdown stops once animTime is no longer positive, so EndLoading starts a
            // single time.
            if (animTime <= 0)
            {
                StartCoroutine(UICamera.Instance.EndLoading(null));
            }
        }	
	}
}
