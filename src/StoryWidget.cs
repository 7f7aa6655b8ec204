using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The scene's story widget (StoryManager.storyWidget): shows each dialogue line on its
/// StoryLineComponent; a tap on the widget dismisses the line, unless input was disabled for the
/// story (a menu tutorial then dismisses it).
/// </summary>
public class StoryWidget : Gfx2DComponent, GenericStoryComponent
{
    public StoryLineComponent storyLine;
    public GameObject background;

    private UnityEvent dismissEvent;
    private Action dismissAction;
    private bool inputEnabled = true;

    public void InitTemplates()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The line shows at once: its voice-over plays and animFinished runs.
    /// </summary>
    public void StartDialogue(DialogueLine _dialogueLine, UnityEvent _dismissStoryEvent, UnityEvent _animFinishedCallback, Action _dismissStoryAction = null, bool changePosY = false, float fixedPosY = -1)
    {
        dismissEvent = _dismissStoryEvent;
        dismissAction = _dismissStoryAction;
        gameObject.SetActive(true);
        storyLine.Init(_dialogueLine);
        if (changePosY)
        {
            storyLine.Rect2D.position = new Vector2(storyLine.Rect2D.position.x, fixedPosY);
        }
        storyLine.SetNextIndicator(inputEnabled);
        Rect2D.RefreshLayout();
        storyLine.PlayVoiceOver(_dialogueLine);
        storyLine.onLinePresented = _animFinishedCallback;
        storyLine.OnLinePresented();
    }

    /// <summary>
    /// The widget's tap.
    /// </summary>
    public void OnTap()
    {
        if (!inputEnabled)
        {
            return;
        }
        if (dismissEvent != null)
        {
            dismissEvent.Invoke();
        }
        if (dismissAction != null)
        {
            dismissAction();
        }
    }

    public void DismissDialogue()
    {
        gameObject.SetActive(false);
        inputEnabled = true;
        background.SetActive(true);
    }

    public void DisableInput()
    {
        inputEnabled = false;
    }

    public void DisableBackground()
    {
        background.SetActive(false);
    }
}
