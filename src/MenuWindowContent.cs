/*
 * Base content for menu windows: on open it applies an optional pad collector and refreshes the
 * layout, and when opening completes it plays the window's audio clip.
 */
using UnityEngine;

public class MenuWindowContent : Gfx2DWindowContent
{
    [Header("Pad Collector")]
    public PadCollectorComponent padCollector;

    private AudioClipComponent m_cachedAudioClip;

    public AudioClipComponent MenuAudioClip
    {
        get
        {
            // The component is looked up on first use and cached; while none is found, every
            // access looks it up again.
            if (m_cachedAudioClip == null)
            {
                m_cachedAudioClip = GetComponent<AudioClipComponent>();
            }
            return m_cachedAudioClip;
        }
    }

    public override void OnOpen()
    {
        if (padCollector != null)
        {
            padCollector.Apply();
            Rect2D.RefreshLayout();
        }
    }

    public override void OnOpenComplete()
    {
        // Clips set to play on awake are skipped so they don't start twice.
        if (MenuAudioClip != null && MenuAudioClip.isActiveAndEnabled && !MenuAudioClip.playOnAwake)
        {
            MenuAudioClip.Play();
        }
    }
}
