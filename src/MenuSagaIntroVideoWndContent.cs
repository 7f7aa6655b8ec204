using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class MenuSagaIntroVideoWndContent : MenuWindowContent
{
    public string videoClipFilename = "intro_saga_menu";
    public VideoPlayer videoPlayer;

    public GameObject skipVideoText;

    public AudioSource videoAudioSource;

    private bool isVideoPlaying = false;

    public override void OnOpen()
    {
        base.OnOpen();
    }

    public override void OnClose()
    {
        base.OnClose();
        LocalSettings.SagaIntroMovieShown = true;

        if (PlayerPrefs.GetInt("nrTimesStarted") == 1)
        {
            Onboarding.SendEndOnboardingEvent((int)Onboarding.OnboardingEventType.ONBOARDING_SEQUENTIAL_CINEMATIC_INTRO_SAGA, "Saga Intro Video");
        }
    }

    public override void OnOpenComplete()
    {
        base.OnOpenComplete();

        videoPlayer.loopPointReached += OnVideoEnd;
        TryPlayVideo();

        if (PlayerPrefs.GetInt("nrTimesStarted") == 1)
        {
            Onboarding.SendStartOnboardingEvent((int)Onboarding.OnboardingEventType.ONBOARDING_SEQUENTIAL_CINEMATIC_INTRO_SAGA, "Saga Intro Video");
        }
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        SkipCurrentVideo();
    }

    public void SkipCurrentVideo()
    {
        this.isVideoPlaying = false;
        skipVideoText.SetActive(true);

        AudioManager.Instance.audioSource1.Play();
        AudioManager.Instance.audioSource2.Play();

        videoAudioSource.Stop();
        videoPlayer.Stop();

        if (videoClipFilename.Length > 0 && videoPlayer.clip != null)
        {
            Resources.UnloadAsset(videoPlayer.clip);
            videoPlayer.clip = null;
        }

        
        // The video's window closes (OnClose saves that it was shown) and the saga menu takes its place.
        WindowManager.Instance.CloseWindow();
        WindowManager.Instance.OpenWindow("sagaBattlesMenu", true, null);
        
    }

    public override void OnKeyBackPressed()
    {
        SkipCurrentVideo();
    }

    public void OnTouch()
    {
        if(this.isVideoPlaying && skipVideoText.gameObject.activeInHierarchy)
        {
            SkipCurrentVideo();
        }
    }

    private bool TryPlayVideo()
    {
        AudioManager.Instance.audioSource1.Stop();
        AudioManager.Instance.audioSource2.Stop();

        videoPlayer.Stop();

        videoPlayer.targetCamera = UICamera.Instance.GetComponent<Camera>();
        skipVideoText.SetActive(true);

        videoPlayer.clip = Resources.Load<VideoClip>(videoClipFilename);
        Util.Log("TryPlayVideo: filename=" + videoClipFilename + " clip=" + videoPlayer.clip);

#if UNITY_IOS || UNITY_EDITOR
        videoPlayer.SetTargetAudioSource(0, videoAudioSource);
        videoPlayer.SetDirectAudioVolume(0, (LocalSettings.MusicOn) ? 1F : 0F);
#endif

        videoPlayer.Play();
        this.isVideoPlaying = true;

        return true;
    }
}
