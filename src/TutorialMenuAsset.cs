/*
 * Authored list of tutorial stages. Each Stage mixes settings saved with the asset (steps,
 * message, target ids, story id, hand type, repeat data) with NonSerialized fields that hold
 * runtime progress and are not written to the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialMenuAsset", menuName = "Tutorial/TutorialMenuAsset", order = 0)]
public class TutorialMenuAsset : ScriptableObject
{
    [System.Serializable]
    public class Stage
    {
        public string title;
        [UnityEngine.SerializeField]
        public TutorialMenuStep current;
        [UnityEngine.SerializeField]
        public TutorialMenuStep next;
        public string message;
        [System.NonSerialized]
        public bool isValidated;
        [System.NonSerialized]
        public bool isStoryDismissed;
        [UnityEngine.SerializeField]
        public List<ActiveTutorialTargetIdEnum> inactiveElementsList;
        [UnityEngine.SerializeField]
        public ActiveTutorialTargetIdEnum currentElementTutorialized;
        [UnityEngine.SerializeField]
        public ActiveTutorialTargetIdEnum targetDestination; // Required if currentElementTutorialized != None. Will be activated and focused
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("This will ignore the inactiveElementsList and inactive all activeTutotialComponent founded in the current menu except for the currentElementTutorialized")]
        public bool inactiveElementsOnCurrentMenu;
        public StoryIdEnum storyId;

        [System.NonSerialized]
        public TutorialMenuStepStatusEnum status;
        [System.NonSerialized]
        [HideInInspector]
        public int showCount;

        [System.NonSerialized]
        public float changeStoryPosY = -1;
        public TutorialManager.MenuTutorialHandType handType = TutorialManager.MenuTutorialHandType.NONE;

        [UnityEngine.SerializeField]
        public string customData = "-1"; // Custom data to configure remote tutorial 
        [UnityEngine.SerializeField]
        public int repeatCount = -1; // If > 0 we repeat this step "repeatCount" times before passing to next
    }

    public List<Stage> stages;
}
