/*
 * Shows a countdown on a main menu item while it is time-locked. Init marks the item locked only
 * when the server part is enabled, UnlockManager exists, and the manager reports the item both
 * unlocked and time-locked. SetCounterState shows or hides the timer text, stores the flag and
 * fires onStateChanged. It also enables or disables the component, so Update runs only while the
 * item is locked. Update counts down only for the phone-call item, once ScenarioManager has a
 * start date.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using MelmeVio.Time;


public class TimeLockedComponent : MonoBehaviour
{
    public Gfx2DMesh_Text timerTxt;

    public MainMenuItemType mainMenubuttonType;

    public string timer = string.Empty;
    public string localizedLockedText = string.Empty;

    public string localizedPrefixText;

    private Boolean isLocked = false;
    public Boolean IsLocked { get { return isLocked; } }

    public UnityEvent onStateChanged;



    public void Init()
    {
        if (SystemSettings.EnableServerPart && UnlockManager.Instance != null)
        {
            if (UnlockManager.Instance.IsUnlocked(mainMenubuttonType))
            {
                if (UnlockManager.Instance.IsTimeLocked(mainMenubuttonType))
                {
                    SetCounterState(true);
                }
                else
                {
                    SetCounterState(false);
                }
            }
            else
            {
                SetCounterState(false);
            }
        }
        else
        {
            SetCounterState(false);
        }
    }

    void SetCounterState(bool value)
    {
        timerTxt.gameObject.SetActive(value);
        isLocked = value;
        this.enabled = value;
        onStateChanged.Invoke();
    }

    void Update()
    {

        if (mainMenubuttonType == MainMenuItemType.MenuPhonecalls && ScenarioManager.Instance.phonecallStartDate != DateTime.MinValue)
        {
            // The next call time is the start date plus the interval in minutes.
            DateTime nextAvailablePhonecallTime = ScenarioManager.Instance.phonecallStartDate.AddMinutes(SystemSettings.Instance.GetPhonecallInterval);
            // While less than a second has passed since that time, the countdown is refreshed.
            // After that the text is updated one last time and the lock is cleared, which also
            // stops Update.
            if (ServerTime.Instance.GetSecondsSince(nextAvailablePhonecallTime) < 1.0)
            {
                UpdateText(nextAvailablePhonecallTime);
            }
            else
            {
                UpdateText(nextAvailablePhonecallTime);
                SetCounterState(false);
            }
        }
    }


    public void UpdateText(DateTime endPhonecallTime)
    {
        // Remaining seconds. TimeSpan.ToString gives e.g. 00:04:30 for 270, with a leading minus
        // once the time has passed.
        int secondsLeft = -ServerTime.Instance.GetSecondsSince(endPhonecallTime);
        TimeSpan ts = TimeSpan.FromSeconds(secondsLeft);
        string tsStr = timer = ts.ToString();

        // A non-empty prefix is a localization key whose text is placed before the time.
        if (localizedPrefixText != null && localizedPrefixText.Length > 0)
        {
            timerTxt.SetText(LocalizedTextsManager.Instance.GetLocalizedText(localizedPrefixText) + tsStr);
        }
        else
        {
            timerTxt.SetText(tsStr);
        }
    }
}
