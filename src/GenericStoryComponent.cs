/*
 * Interface for a dialogue presenter that sets up templates, starts and dismisses dialogue, and
 * disables input.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public interface GenericStoryComponent
{
	void InitTemplates();
	void DismissDialogue();
	void DisableInput();
	void DisableBackground();
    
    /// <summary>
    /// Defaults: no dismiss Action, no Y change, fixedPosY -1.
    /// </summary>
    void StartDialogue(DialogueLine _dialogueLine, UnityEvent _dismissStoryEvent, UnityEvent _animFinishedCallback, Action _dismissStoryAction = null, bool changePosY = false, float fixedPosY = -1);
}
