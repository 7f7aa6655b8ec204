/*
 * Drives the intro tutorial window. Opening it clears the dialogue flag and shows the background.
 * StartDialogue plays the story once, or finishes right away when talking heads are off, and
 * finishing sets the animator's DialogueComplete flag. StartTutorial runs once: it opens name
 * entry for a user with an empty name, and otherwise closes this window and enters the tutorial
 * flow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MelmeVio.Data;

public class MenuTutorialIntroWndContent : MenuWindowContent
{
    public StoryIdEnum storyId;
    public UnityEvent dialogueDismissed;
    public Gfx2DRect bkgObj;

    private bool dialogueStarted = false;
    private Animator introTutorialAnimator;

    //To avoid calling EnterName button multiple times.
    private bool enterNameLaunched = false;

    public override void OnOpen()
    {
        base.OnOpen();
        introTutorialAnimator = gameObject.GetComponent<Animator>();
        dialogueStarted = false;
        
        bkgObj.gameObject.SetActive(true);
    }


    public override void OnClose()
    {
        base.OnClose();
    }

    public void StartDialogue()
    {
        if (SystemSettings.Instance.useTalkingHeads)
        {
            // Stops repeated calls during one opening from starting the story twice; OnOpen clears
            // the flag.
            if (dialogueStarted)
                return;
            dialogueStarted = true;

            Onboarding.SendStartOnboardingEvent(50, storyId.Value);
            StoryManager.Instance.ShowStory(storyId, dialogueDismissed, null, null, false, true, false, -1f);
        }
        else
        {
            DialogueFinished();
        }
    }

    public void DialogueFinished()
    {
        Onboarding.SendEndOnboardingEvent(50, storyId.Value);
        introTutorialAnimator.SetBool("DialogueComplete", true);
    }


    public void StartTutorial()
    {
        if (!enterNameLaunched)
        {
            enterNameLaunched = true;
            if (MelmeVio.User.User.Instance.Name.Length == 0)
            {
                WindowManager.Instance.OpenWindow("enterNameMenu", false, new EnterNameWndContext {launchType = EnterNameWndContent.LaunchType.StartGame});
            }
            else
            {
                base.gameObject.SetActive(false);
                WindowManager.Instance.CloseWindow();
                UICamera.Instance.EnterTutorialFlow();
            }
        }
    }
}
