using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene singleton that plays stories line by line through the scene's story widget (a component
/// implementing GenericStoryComponent on storyWidget).
/// </summary>
public class StoryManager : GenericComponent, IManager
{
    [Serializable]
    public class Story
    {
        public StoryIdEnum id = new StoryIdEnum();
        public List<DialogueLine> lines = new List<DialogueLine>();
    }

    private static StoryManager ms_instance;
    public static StoryManager Instance { get { return ms_instance; } }

    public List<Story> stories = new List<Story>();
    public GameObject storyWidget;

    private GenericStoryComponent storyComponent;
    private Story currentStory;
    private int currentLine;
    private UnityEvent storyDismissed;
    private UnityEvent animFinished;
    private Action storyDismissedAction;
    private bool changePosY;
    private float fixedPosY;
    private readonly UnityEvent lineDismissed = new UnityEvent();

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
            lineDismissed.AddListener(OnLineDismissed);
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        if (ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
        storyComponent = storyWidget != null ? storyWidget.GetComponent<GenericStoryComponent>() : null;
        if (storyComponent != null)
        {
            storyComponent.InitTemplates();
        }
    }

    public void OnPostInit()
    {
    }

    private Story FindStory(StoryIdEnum id)
    {
        if (id == null || id.IsNone)
        {
            return null;
        }
        return stories.Find(s => s.id.Value == id.Value && s.lines.Count > 0);
    }

    public bool IsStoryValid(StoryIdEnum id)
    {
        return FindStory(id) != null;
    }

    /// <summary>
    /// Plays the story, if it is valid. Called at the end of a battle with its win or lose story.
    /// </summary>
    public void SetCurrentStory(StoryIdEnum id)
    {
        if (IsStoryValid(id))
        {
            ShowStory(id, null, null, null, false, true, false, -1f);
        }
    }

    /// <summary>
    /// Plays the story's lines one after the other; when the last is dismissed (or at once, for a
    /// story that does not exist or a scene without a story widget) the dismiss callbacks run.
    /// </summary>
    public void ShowStory(StoryIdEnum id, UnityEvent dismissEvent, UnityEvent animFinishedEvent, Action dismissAction, bool disableInput, bool useBackground, bool changePosY_, float fixedPosY_)
    {
        currentStory = FindStory(id);
        currentLine = 0;
        storyDismissed = dismissEvent;
        animFinished = animFinishedEvent;
        storyDismissedAction = dismissAction;
        changePosY = changePosY_;
        fixedPosY = fixedPosY_;

        if (currentStory == null || storyComponent == null)
        {
            EndStory();
            return;
        }
        if (disableInput)
        {
            storyComponent.DisableInput();
        }
        if (!useBackground)
        {
            storyComponent.DisableBackground();
        }
        StartLine();
    }

    private void StartLine()
    {
        storyComponent.StartDialogue(currentStory.lines[currentLine], lineDismissed, animFinished, null, changePosY, fixedPosY);
    }

    private void OnLineDismissed()
    {
        if (currentStory == null)
        {
            return;
        }
        currentLine++;
        if (currentLine < currentStory.lines.Count)
        {
            StartLine();
        }
        else
        {
            storyComponent.DismissDialogue();
            EndStory();
        }
    }

    private void EndStory()
    {
        currentStory = null;
        UnityEvent dismissEvent = storyDismissed;
        Action dismissAction = storyDismissedAction;
        storyDismissed = null;
        storyDismissedAction = null;
        if (dismissEvent != null)
        {
            dismissEvent.Invoke();
        }
        if (dismissAction != null)
        {
            dismissAction();
        }
    }

    public bool IsStoryOnScreen()
    {
        return currentStory != null;
    }

    /// <summary>
    /// Closes the story on screen without running its callbacks.
    /// </summary>
    public void DismissStory()
    {
        if (currentStory != null && storyComponent != null)
        {
            storyComponent.DismissDialogue();
        }
        currentStory = null;
        storyDismissed = null;
        storyDismissedAction = null;
    }
}
