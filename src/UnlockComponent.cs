/*
 * Shows a lock overlay on a main menu item that is not yet unlocked. Init asks UnlockManager when
 * the server part is enabled and the manager exists; otherwise the item counts as unlocked and the
 * overlay is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnlockComponent : MonoBehaviour
{
    public Gfx2DRect lockObject;

    private Boolean isLocked = false;

    public Boolean IsLocked { get { return isLocked; } }

    public MainMenuItemType mainMenuItemType;
    public bool shouldRefreshLayout;

    public bool CheckUnlocked()
    {
        // Calls UnlockManager.Instance directly, so the manager must exist.
        return UnlockManager.Instance.IsUnlocked(mainMenuItemType);
    }
    
    public void Init()
    {
        if (SystemSettings.EnableServerPart && UnlockManager.Instance != null)
        {
            // Unity's bool conversion skips a missing or destroyed overlay.
            if (lockObject)
                lockObject.gameObject.SetActive(!CheckUnlocked());
            isLocked = !CheckUnlocked();
        }
        else
        {
            if (lockObject)
                lockObject.gameObject.SetActive(false);
            isLocked = false;
        }
    }
    private Boolean IsTimeLocked()
    {
        if (!SystemSettings.EnableServerPart)
            return false;
        MainMenuButton button = this.GetComponent<MainMenuButton>();
        return button != null && UnlockManager.Instance.IsTimeLocked(button.mainMenubuttonType);
    }

    public void PlayMenuLockedSfx()
    {

    }
}
