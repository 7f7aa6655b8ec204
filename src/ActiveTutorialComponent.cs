/*
 * Each frame, this element looks up the tutorial stage that matches the manager's current menu
 * step. From that stage it decides whether the element accepts input and whether it places the
 * tutorial hand. With no matching stage the element stays enabled. Otherwise the stage's hand type
 * picks between setting one end of a continuous drag animation and pointing the widget hand at
 * this element, and the stage's inactive-element rules pick the enabled state, applied through the
 * 2D input manager's receiver registration.
 */
using UnityEngine;

public class ActiveTutorialComponent : MonoBehaviour
{
    public Gfx2DRect objectRect;
    public ActiveTutorialTargetIdEnum activeTutorialTargetId;
    /// <summary>
    /// Starts true, so a first SetActiveState(true) returns early, and the receiver is only
    /// unregistered once some stage disables this element.
    /// </summary>
    private bool isActive = true;
    private bool handPositioned = false;
    private float timeline = 0f;
    void Update()
    {
        if (TutorialManager.Instance != null)
        {
            // Null when no stage's current value matches the manager's step, in which case the
            // element is simply enabled.
            TutorialMenuAsset.Stage menuTutorialConfig = TutorialManager.Instance.tutorialMenuAsset.stages.Find(prop => prop.current == TutorialManager.Instance.CurrentMenuTutorialStep);
            if (menuTutorialConfig == null)
            {
                SetActiveState(true);
            }
            else
            {
                // For a continuous drag, this element sets the hand source if it is the
                // tutorialized element, or the target if it is the destination. Both wait for the
                // story entry animation and the hand prefab, and handPositioned stops this from
                // repeating on later frames.
                if (menuTutorialConfig.handType == TutorialManager.MenuTutorialHandType.HAND_DRAG_AND_DROP_CONTINOUS && !handPositioned && TutorialManager.Instance.storyEntryAnimEnded && TutorialManager.Instance.IsHandPrefabInstantiated())
                {
                    if (activeTutorialTargetId == menuTutorialConfig.currentElementTutorialized)
                    {
                        TutorialManager.Instance.SetContinousHandSource(objectRect != null ? objectRect : this.GetComponent<Gfx2DRect>());
                        TutorialManager.Instance.SetContinousHandAnimation();
                        handPositioned = true;
                    }
                    else if (activeTutorialTargetId == menuTutorialConfig.targetDestination)
                    {
                        TutorialManager.Instance.SetContinousHandTarget(objectRect != null ? objectRect : this.GetComponent<Gfx2DRect>());
                        TutorialManager.Instance.SetContinousHandAnimation();
                        handPositioned = true;
                    }
                }else if (activeTutorialTargetId == menuTutorialConfig.currentElementTutorialized && menuTutorialConfig.handType != TutorialManager.MenuTutorialHandType.NONE && !handPositioned && TutorialManager.Instance.storyEntryAnimEnded)
                {
                    TutorialManager.Instance.SetPositionToMenuTutorialWidgetHand(objectRect != null ? objectRect : this.GetComponent<Gfx2DRect>());
                    handPositioned = true;
                }

                if (menuTutorialConfig.inactiveElementsOnCurrentMenu)
                {
                    SetActiveState(activeTutorialTargetId == menuTutorialConfig.currentElementTutorialized ? true : false);
                }
                else
                {
                    // Enabled unless this id is in the stage's inactive list, so an empty list
                    // leaves every element enabled.
                    SetActiveState(menuTutorialConfig.inactiveElementsList.FindIndex(prop => prop == activeTutorialTargetId) == -1);
                }
            }
        }

    }

    private void SetActiveState(bool bValue)
    {
        if (isActive == bValue)
            return;
        TutorialMenuAsset.Stage menuTutorialConfig = TutorialManager.Instance.tutorialMenuAsset.stages.Find(prop => prop.current == TutorialManager.Instance.CurrentMenuTutorialStep);
        // When the tutorialized element becomes active again, the widget hand is pointed back at
        // it.
        if (menuTutorialConfig != null && bValue && activeTutorialTargetId == menuTutorialConfig.currentElementTutorialized && menuTutorialConfig.handType != TutorialManager.MenuTutorialHandType.NONE)
        {
            TutorialManager.Instance.SetPositionToMenuTutorialWidgetHand(objectRect != null ? objectRect : this.GetComponent<Gfx2DRect>());
        }
        isActive = bValue;
        Gfx2DInputReceiverBase gfxComponent = GetComponent<Gfx2DInputReceiverBase>();
        if (gfxComponent != null) {
            if (!isActive) {
                Gfx2DInputManager.UnregisterInputReceiver(gfxComponent);
            } else {
                Gfx2DInputManager.RegisterInputReceiver(gfxComponent);
            }
        }
    }
}
