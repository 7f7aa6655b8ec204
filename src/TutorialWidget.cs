/*
 * Runs the tutorial overlay for a single stage: it may pause the game, shows an optional bottom
 * message and a tap-to-continue prompt, and passes the stage to TutorialSelectionWidget to draw
 * the hints. The target lists filled there are kept here, so IsActive can answer whether a given
 * game object is one that the current stage points at. Hiding either asks TutorialManager to
 * validate the stage first, or hides at once through HideManual, which also resumes a game that
 * Show paused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialWidget : MonoBehaviour
{
    public class MisstepWidgetEntry
    {
        public List<Gfx2DRect> targets;
        public string errorMessage;

        /// <summary>
        /// The message comes first and the targets second; ShowFor passes a misstep's showError as
        /// the message.
        /// </summary>
        public MisstepWidgetEntry(string errorMessage_, List<Gfx2DRect> targets_)
        {
            this.targets = targets_;
            this.errorMessage = errorMessage_;
        }

    }

    public enum SelectionTarget 
    { 
        NONE = -1,

        END_TURN_BUTTON,

        PLAYER_HAND_CARD,
        ENEMY_HAND_CARD,

        PLAYER_HERO,
        ENEMY_HERO,

        PLAYER_INGAME,
        ENEMY_INGAME,

        //ACTIONCARD
        PLAYER_HAND_ACTION_CARD,
        ENEMY_HAND_ACTION_CARD,

        ENEMY_INGAME_LOWEST_FEAR,
        ENEMY_BOT_DETAIL_ALLY_FEAR,

        PLAYER_MANA,

        //ENCOUNTER CARD
        PLAYER_HAND_ENCOUNTER_CARD,

        PLAYER_INGAME_ENCOUNTER,
        ENEMY_INGAME_ENCOUNTER,

        PLAYER_HAND_RETREAT,

        PLAYER_HAND_ENCOUNTER_LAST_DRAWN,
        PLAYER_HAND_ENCOUNTER_FIRST_DRAWN,

        PLAYER_INGAME_RETREAT,

        PLAYER_ABILITY,

        PLAYER_HAND_ACTION_FIRST_DRAWN,

        ENEMY_INGAME_LOWEST_MORAL,
        /// <summary>
        /// The explicit 23 leaves 22 unassigned, and every later member counts up from it.
        /// </summary>
        ENEMY_INGAME_HIGHEST_FEAR = 23,
        ENEMY_INGAME_HIGHEST_MORAL,

        ENEMY_BOT_DETAIL_ALLY_MORAL,

        PLAYER_INGAME_LOWEST_MORAL,
        PLAYER_INGAME_LOWEST_FEAR,
        PLAYER_INGAME_HIGHEST_FEAR,
        PLAYER_INGAME_HIGHEST_MORAL,

        PLAYER_HAND_ALLY_CARD,

        PLAYER_HERO_STAT_DEX,
        PLAYER_HERO_STAT_STR,
        PLAYER_HERO_STAT_WIS,

        PLAYER_INGAME_NO_RESTRICTION,
        PLAYER_CARD_DETAIL_ENERGY,
        PLAYER_CARD_DETAIL_FEAR,
        PLAYER_CARD_DETAIL_MORALE,

        PLAYER_DECK,

        PLAYER_HERO_MORALE,

        PLAYER_ABILITY_DETAIL,
        PLAYER_INGAME_ALLY_ATTACK,
        PLAYER_INGAME_ALLY_HEALTH,
        PLAYER_INGAME_ALLY_SLEEP,

        ENEMY_DECK,
        ENEMY_ABILITY,

        ENEMY_MANA,

        MULLIGAN_CARD,
        MULLIGAN_CONFIRM_BUTTON,
        MULLIGAN_CARD_1,
        MULLIGAN_CARD_2,
        MULLIGAN_CARD_3,

        PLAYER_CARD_FIRST_CARD,
    }

    public TutorialSelectionWidget selectionWidget;
    public Gfx2DRect messageWidget;
    public Gfx2DMesh_Text message;
    public Gfx2DRect thisWidget;
    public TutorialInputReceiver inputReceiver;
    public Gfx2DMesh_Text tapToContinue;
    public Gfx2DMesh_Text mesageBottom;
    /// <summary>
    /// Records whether Show paused the game, so HideManual resumes only what this widget paused.
    /// </summary>
    private bool bPauseGame;



    /// <summary>
    /// NonSerialized keeps these runtime-only lists out of Unity serialization;
    /// TutorialSelectionWidget fills and clears them.
    /// </summary>
    [System.NonSerialized]
    public List<Gfx2DRect> targets = new List<Gfx2DRect>();
    [System.NonSerialized]
    public List<Gfx2DRect> targetsDest = new List<Gfx2DRect>();
    [System.NonSerialized]
    public List<Gfx2DRect> targetsDetailSelection = new List<Gfx2DRect>();
    [System.NonSerialized]
    public List<MisstepWidgetEntry> targetsMisstep = new List<MisstepWidgetEntry>();


    public void Show(TutorialBattle.Stage stage, TutorialBattle.SelectType selectType, List<TutorialBattle.DetailEntry> detailedTargets)
    {
        // Only stages validated by tapping the widget pause the game; timer-with-tap stages show
        // the prompt but keep running.
        bPauseGame = stage.validateType == TutorialBattle.ValidateTypes.TAP_TUTORIAL_WIDGET;
        inputReceiver.gameObject.SetActive(true);
        messageWidget.gameObject.SetActive(false);
        mesageBottom.gameObject.SetActive(stage.textBottom.Length > 0);
        if (mesageBottom.gameObject.activeInHierarchy)
        {
            mesageBottom.SetText(stage.textBottom);
            // Resetting alpha and rebinding the Animator restarts the message's animation from a
            // hidden start each time it is shown.
            mesageBottom.GetComponent<Gfx2DAnimate_Alpha>().alpha = 0.0f;
            mesageBottom.GetComponent<Animator>().Rebind();
        }
        if (bPauseGame)
        {
            CardGameLogic.Instance.OnPause();
        }
        tapToContinue.gameObject.SetActive(stage.validateType == TutorialBattle.ValidateTypes.TAP_TUTORIAL_WIDGET || stage.validateType == TutorialBattle.ValidateTypes.TIMER_WITH_TAP);
        selectionWidget.ShowFor(stage, selectType, detailedTargets);
    }

    public void Hide()
    {
        // The overlay is hidden only when the manager validates the stage as one of the tap types;
        // the second type is checked only when the first returns false.
        if (TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.TAP_TUTORIAL_WIDGET) || TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.TIMER_WITH_TAP))
        {
            HideManual();
        }
    }

    public void HideTapToContinue()
    {
        if (TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.TAP_TUTORIAL_WIDGET) || TutorialManager.Instance.OnStageValidate(TutorialBattle.ValidateTypes.TIMER_WITH_TAP))
        {
            HideManual();
        }
    }


    public void HideManual()
    {
        // Resumes only when this stage paused the game and the game is not already running.
        if (bPauseGame && !CardGameLogic.Instance.IsGameRunning())
        {
            CardGameLogic.Instance.OnResume();
        }
        messageWidget.gameObject.SetActive(false);
        selectionWidget.Hide();
        inputReceiver.gameObject.SetActive(false);
        mesageBottom.gameObject.SetActive(false);
    }

    public bool IsActive(GameObject entityObject)
    {
        CharacterListItem cli = entityObject.GetComponent<CharacterListItem>();
        if (cli != null)
        {
            // A character list item also counts as active when its ability object's rectangle is a
            // target, so either part of the item satisfies the stage.
            return targets.Contains(entityObject.GetComponent<Gfx2DRect>()) || targets.Contains(cli.cardAbility.gameObject.GetComponent<Gfx2DRect>());
        }
        else
        {
            return targets.Contains(entityObject.GetComponent<Gfx2DRect>());
        }
    }

    public bool IsActiveListEmpty()
    {
        return targets.Count <= 0;
    }
}
