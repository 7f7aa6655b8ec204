/*
 * Shows debug text on screen: one live instance writes screen size, the externally set frame rate,
 * mouse and multi-touch flags and a free state string into whichever of its two text targets are
 * assigned, once per frame.
 */
using UnityEngine;


public class DebugUtil : MonoBehaviour
{
    public Gfx2DMesh_Text   display;
    public Text3D           text3D;
    public Font             font;

    // --------------------------------------------------

    private static DebugUtil    ms_instance;
    private float               m_fps = 0;

    // --------------------------------------------------
    string              m_state = "test";

    // --------------------------------------------------

    public float        fps { set { m_fps = value; } }

    // --------------------------------------------------

    public static DebugUtil Instance { get { return ms_instance; } }

    public string state { set { m_state = value; } }

    // --------------------------------------------------
    void Awake()
    {
        // A second instance removes only its own component with DestroyImmediate, leaving its
        // GameObject and the first instance in place.
        if (ms_instance != null) {
            DestroyImmediate(this);
        } else {
            ms_instance = this;


        }
    }

    void OnDestroy()
    {
        // Clears the static reference only when it still points here, so a destroyed duplicate
        // can't null out the live instance.
        if (ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    // --------------------------------------------------
    void Update()
    {
        if (display != null)
        {
            display.SetText("Screen: " + Screen.width + "x" + Screen.height + "\nFPS: " + m_fps + "\nMouse: " + (Input.mousePresent ? 1 : 0) + "; Touch: " + (Input.multiTouchEnabled ? 1 : 0));
        }
        if (text3D != null)
        {
            text3D.SetText("\nFPS: " + m_fps + "\n" + m_state);
        }
    }
}
