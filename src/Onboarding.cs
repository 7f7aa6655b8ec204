/*
 * Builds numeric onboarding step IDs and reports the start and end of each step as DeltaDNA
 * analytics events. Callers pass a tutorial battle, a menu tutorial stage, a video index or a box
 * origin. Helpers turn these into a step ID by adding fixed offsets to a base, which is 1000 plus
 * 100 per tutorial battle, plus intro, outro, turn and stage offsets. Every path ends in
 * SendOnboardingEvent, which attaches device info and player stats. Start and end are separate
 * calls, so callers pair them themselves; the combined helpers send both back to back.
 */
using UnityEngine;
using System;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.User;

public class Onboarding
{
#region OLD CODE

/// <summary>
/// Spacing between consecutive tutorial battles, so battle index 2 starts at 1000 + 2 * 100 = 1200
/// and each battle owns a block of 100 IDs.
/// </summary>
private const int ONBOARDING_SEQ_BATTLE_OFFSET = 100;
/// <summary>
/// Spacing between turns inside a tutorial battle's in-game block; turn 3 adds 30 on top of the
/// intro offset.
/// </summary>
private const int ONBOARDING_SEQ_TURN_OFFSET = 10;
/// <summary>
/// Stages occupy the units digit within a turn; the in-game senders add stageIndex directly, which
/// matches this spacing of 1.
/// </summary>
private const int ONBOARDING_SEQ_STAGE_OFFSET = 1;

public const int ONBOARDING_SEQ_START_SAGA_REPEAT_CHOOSE_BATTLE  = 4;
public const int ONBOARDING_SEQ_START_SAGA_REPEAT_START_BATTLE   = 5;
public const int ONBOARDING_SEQ_START_QUESTS_OPEN_MENU   = 6;
public const int ONBOARDING_SEQ_START_QUESTS_CLAIM_QUEST = 7;
public const int ONBOARDING_SEQ_UPGARDE_MENU_TUTORIAL_STEP_1            = 1;
public const int ONBOARDING_SEQ_UPGARDE_MENU_TUTORIAL_STEP_2            = 2;
public const int ONBOARDING_SEQ_UPGARDE_MENU_TUTORIAL_STEP_3            = 3;

/// <summary>
/// Relative offsets for steps near a battle's start; they are added to the battle base with no
/// outro offset, so the dialogue step of tutorial battle 0 is 1000 + 9 = 1009.
/// </summary>
public const int ONBOARDING_SEQ_START_TUT_BATTLE                        = 8;
public const int ONBOARDING_SEQ_START_BATTLE_DIALOGUE                   = 9;
/// <summary>
/// In-game stage IDs begin at battle base + 10, leaving +0 to +9 for pre-battle steps such as the
/// start dialogue at +9.
/// </summary>
private const int ONBOARDING_SEQ_INTRO_OFFSET = 10;

/// <summary>
/// End-of-battle steps sit at base + 90 plus a relative offset, e.g. the win screen of tutorial
/// battle 0 is 1000 + 90 + 1 = 1091.
/// </summary>
private const int ONBOARDING_SEQ_OUTRO_OFFSET = 90;
public const int ONBOARDING_SEQ_OUTRO_WIN_SCREEN       = 1;
public const int ONBOARDING_SEQ_OUTRO_CARD_UNLOCK      = 2;
public const int ONBOARDING_SEQ_OUTRO_BOX_REWARD       = 4;
public const int ONBOARDING_SEQ_OUTRO_BOX_OPEN         = 5;
public const int ONBOARDING_SEQ_OUTRO_CINEMATIC        = 7;
public const int ONBOARDING_SEQ_OUTRO_DIALOGUE_REWARDS = 9;

// send this value from menu
static ScenarioBattle targetScenario = null;
/// <summary>
/// Stores the battle in a static field shared by all callers; it stays until replaced, and passing
/// null clears it.
/// </summary>
public static void SetTargetScenario(ScenarioBattle targetScenario_)
{
    targetScenario = targetScenario_;
}

/// <summary>
/// Returns null until SetTargetScenario has been called with a battle.
/// </summary>
public static ScenarioBattle GetTargetScenario()
{
    return targetScenario;
}

#region OnboardingEventSender
/// <summary>
/// Builds a DeltaDNA event named after the operation type, with the step ID sent as a string, the
/// step name, device and OS fields and a snapshot of player stats.
/// </summary>
public static void SendOnboardingEvent( Statistics.EventOpType eventType, int stepId, string stepName )
{
    // Player stats are read only when the user singleton exists and static data is initialised;
    // otherwise each stat is sent as 0, so events can still be sent before player data loads.
    bool bPlayerDataIsReady = (User.Instance != null) && (StaticDataManager.Instance.IsInited());

    DeltaDNA.GameEvent ddnaEvent = new DeltaDNA.GameEvent( eventType.ToString() )
        .AddParam("stepID", stepId.ToString())
        .AddParam("stepName", stepName)
        .AddParam("deviceType", DeltaDNA.ClientInfo.DeviceType)
        .AddParam("operatingSystem", DeltaDNA.ClientInfo.OperatingSystem)
        .AddParam("operatingSystemVersion", DeltaDNA.ClientInfo.OperatingSystemVersion)
        .AddParam("userEnergy", bPlayerDataIsReady ? UserEnergyManager.Instance.GetEnergy : 0)
        .AddParam("userSoftCurrency", bPlayerDataIsReady ? User.Instance.GetInventory.currency_inventory.CurrencyCoinsAmount : 0)
        .AddParam("userHardCurrency", bPlayerDataIsReady ? User.Instance.GetInventory.currency_inventory.CurrencyDiamondsAmount : 0)
        .AddParam("userLevel", bPlayerDataIsReady ? User.Instance.Level : 0)
        .AddParam("userScore", bPlayerDataIsReady ? User.Instance.Score : 0)
        .AddParam("userXP", bPlayerDataIsReady ? User.Instance.XP : 0);

    Statistics.SendEventToDDNA(ddnaEvent);
}
#endregion

/// <summary>
/// Get the initial onboarding step event for the tutorial battle defined by the index in the
/// sequence of tutorial battles, minus 1.
/// </summary>
/// 
/// <param name="tutorialBattleIndex">
/// The index in the tutorial sequence of battles (zero based)
/// </param>
/// 
/// <returns>
/// The first step onboarding event number for the tutorial battle
/// </returns>
static int GetOnboardingOffsetTypeForIngameTutorial(int tutorialBattleIndex)
{
    // Example: index 0 gives 1000, index 2 gives 1200. The index is not range-checked, so a
    // negative index yields values below 1000.
    return 1000 + ONBOARDING_SEQ_BATTLE_OFFSET * tutorialBattleIndex;
}

/// <summary>
/// Get the initial onboarding step event for the tutorial sequence battle, or for the phonecall
/// sequence battle.
/// </summary>
///
/// <param name="scenarioBattle">
/// The battle in the sequence of battles.
/// </param>
/// 
/// <returns>
/// The first step onboarding event number for the scenarion battle
/// </returns>
static int GetOnboardingOffsetTypeForBattles(ScenarioBattle scenarioBattle)
{
    // A tutorial battle's base comes from its position in the first tutorial scenario, matched by
    // id, so it equals GetOnboardingOffsetTypeForIngameTutorial for that same index.
    if (scenarioBattle.scenario.type == Scenario.Type.TUTORIAL)
    {
        int offsetType = 1000;

        Scenario scenario = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.TUTORIAL);
        int index = scenario.battles.FindIndex((ScenarioBattle sb) => { return sb.id == scenarioBattle.id; });
        // Util.Assert flags a battle missing from the tutorial scenario; the check below then
        // returns 0, so the step ID reduces to the relative offsets alone.
        Util.Assert(index >= 0);
        if (index < 0)
        {
            return 0;
        }

        offsetType += ONBOARDING_SEQ_BATTLE_OFFSET * index;
        return offsetType;
    }
    else if (scenarioBattle.scenario.type == Scenario.Type.PHONECALLS)
    {
        // Phonecall battles get a fixed base one above the phonecalls battle-button menu step:
        // 3410 + 1 = 3411, so their win screen reports 3411 + 90 + 1 = 3502.
        int offsetType = 3410; // onboarding item id for the phonecall tutorial battle

        offsetType++;

        return offsetType;
    }

    // Scenario types other than tutorial and phonecalls get base 0.
    return 0;
}

/// <summary>
/// Only player-side stages are reported. The ID is battle base + 10 + 10 per turn + stage index;
/// e.g. battle 1, turn 2, stage 3 gives 1100 + 10 + 20 + 3 = 1133. IDs stay distinct only while
/// stageIndex is 0 to 9 and turnIndex is at most 7, below the outro range.
/// </summary>
public static void SendEventStartIngameSequentialTutorialStep(TutorialBattle.Stage stage, int tutorialBattleIndex, int turnIndex, int stageIndex, bool isPlayer, bool isFirst)
{
    if (!isPlayer)
    {
        return;
    }

    int offsetType = Onboarding.GetOnboardingOffsetTypeForIngameTutorial(tutorialBattleIndex) + ONBOARDING_SEQ_INTRO_OFFSET + ONBOARDING_SEQ_TURN_OFFSET * turnIndex + stageIndex;

    Onboarding.SendStartOnboardingEvent(offsetType, stage.title);
}

/// <summary>
/// Uses the same ID formula as the start sender, so a stage's start and end events share one step
/// ID.
/// </summary>
public static void SendEventEndIngameSequentialTutorialStep(TutorialBattle.Stage stage, int tutorialBattleIndex, int turnIndex, int stageIndex, bool isPlayer, bool isFirst)
{
    if (!isPlayer)
    {
        return;
    }

    int offsetType = Onboarding.GetOnboardingOffsetTypeForIngameTutorial(tutorialBattleIndex) + ONBOARDING_SEQ_INTRO_OFFSET + ONBOARDING_SEQ_TURN_OFFSET * turnIndex + stageIndex;

    Onboarding.SendEndOnboardingEvent(offsetType, stage.title);
}

public static void SendEventStartAndEndBattleInSaga(int battleNumberInSaga)
{
    // Sends start and end at once with ID 1108 + 100 per saga battle, e.g. battle 1 gives 1208.
    int offsetType = (int)OnboardingEventType.ONBOARDING_BATTLE_START_TUT + battleNumberInSaga * ONBOARDING_SEQ_BATTLE_OFFSET;

    SendStartAndEndOnboardingEvent(offsetType, "Start Tutorial Saga Battle " + battleNumberInSaga);
}

public static void SendEventStartOnboardingBattleStartDialogue(ScenarioBattle scenarionBattle)
{
    // Reported only when the battle's story is valid, as a from-start step at base + 9.
    if(StoryManager.Instance.IsStoryValid(scenarionBattle.StoryId))
    {
        SendEventStartOnboardingBattle(scenarionBattle, ONBOARDING_SEQ_START_BATTLE_DIALOGUE, scenarionBattle.StoryId.ToString(), true);
    }    
}
/// <summary>
/// Matching end event for the start-dialogue step, with the same story check and ID.
/// </summary>
public static void SendEventEndOnboardingBattleStartDialogue(ScenarioBattle scenarionBattle)
{
    if (StoryManager.Instance.IsStoryValid(scenarionBattle.StoryId))
    {
        SendEventEndOnboardingBattle(scenarionBattle, ONBOARDING_SEQ_START_BATTLE_DIALOGUE, scenarionBattle.StoryId.ToString(), true);
    }
}

/// <summary>
/// Win screen is an outro step: base + 90 + 1.
/// </summary>
public static void SendEventStartOnboardingWinScreen(ScenarioBattle scenarionBattle)
{
    SendEventStartOnboardingBattle(scenarionBattle, ONBOARDING_SEQ_OUTRO_WIN_SCREEN, "Win Screen", false);
}
public static void SendEventEndOnboardingWinScreen(ScenarioBattle scenarionBattle)
{
    SendEventEndOnboardingBattle(scenarionBattle, ONBOARDING_SEQ_OUTRO_WIN_SCREEN, "Win Screen", false);
}

public static void SendStartOnboardingEvent( int stepId, string stepName )
{
    SendOnboardingEvent(Statistics.EventOpType.expozitionStart, stepId, stepName);
}

public static void SendEndOnboardingEvent( int stepId, string stepName )
{
    SendOnboardingEvent(Statistics.EventOpType.expozitionEnd, stepId, stepName);
}

public static void SendStartAndEndOnboardingEvent( int stepId, string stepName )
{
    // Start is sent before end so the two events arrive in step order.
    SendStartOnboardingEvent(stepId, stepName);
    SendEndOnboardingEvent(stepId, stepName);
}

/// <summary>
/// Instruments a given scenario battle defined by a battle offset.
/// </summary>
/// 
/// <param name="scenarioBattle">
/// The scenario battle.
/// </param>
/// 
/// <param name="offset">
/// A non-negative integer defining an offset that is relative to the chosen scenario battle sequence offset.
/// </param>
/// 
/// <param name="eventNameSuffix"></param>
/// <param name="fromStart">
/// If <c>true</c>, a battle instrumentation is applied relative to the sequence offset for the start of a battle.
/// If <c>false</c>, the instrumentation is relative to the sequence offset of an end of a battle.
/// </param>
static void SendEventOnboardingBattle(Statistics.EventOpType eventType, ScenarioBattle scenarioBattle, int relativeOffset, string eventNameSuffix, bool fromStart)
{
    // Sends nothing for a null battle, or for any battle that is neither tutorial nor phonecalls.
    // A phonecalls battle is also skipped when its minLevel exceeds 2, e.g. minLevel 3 sends no
    // event.
    if (scenarioBattle == null || ((scenarioBattle.scenario.type != Scenario.Type.TUTORIAL && (scenarioBattle.scenario.type != Scenario.Type.PHONECALLS || scenarioBattle.minLevel > 2))))
    {
        return;
    }

    DeltaDNA.GameEvent ddnaEvent = new DeltaDNA.GameEvent(eventType.ToString());

    // Example: tutorial battle 1, box open (relative 5, not from start) gives 1100 + 90 + 5 =
    // 1195.
    int offsetValue = Onboarding.GetOnboardingOffsetTypeForBattles(scenarioBattle) + (fromStart ? 0 : ONBOARDING_SEQ_OUTRO_OFFSET) + relativeOffset;

    // The step name is the battle name followed by a space and the suffix.
    Onboarding.SendOnboardingEvent(eventType, offsetValue, scenarioBattle.name + " " + eventNameSuffix);
}

public static void SendEventStartOnboardingBattle(ScenarioBattle scenarioBattle, int relativeOffset, string eventNameSuffix, bool fromStart)
{
    // Null is filtered here as well as in SendEventOnboardingBattle, so a missing selected battle
    // sends nothing.
    if (scenarioBattle != null)
    {
        SendEventOnboardingBattle(Statistics.EventOpType.expozitionStart, scenarioBattle, relativeOffset, eventNameSuffix, fromStart);
    }
}

public static void SendEventStartOnboardingBattle(int relativeOffset, string eventNameSuffix, bool fromStart)
{
    // Reports against whichever battle ScenarioManager currently has selected.
    SendEventStartOnboardingBattle(ScenarioManager.Instance.SelectedBattle, relativeOffset, eventNameSuffix, fromStart);
}

public static void SendEventEndOnboardingBattle(ScenarioBattle scenarioBattle, int relativeOffset, string eventNameSuffix, bool fromStart)
{
    if (scenarioBattle != null)
    {
        SendEventOnboardingBattle(Statistics.EventOpType.expozitionEnd, scenarioBattle, relativeOffset, eventNameSuffix, fromStart);
    }
}

public static void SendEventEndOnboardingBattle(int relativeOffset, string eventNameSuffix, bool fromStart)
{
    SendEventEndOnboardingBattle(ScenarioManager.Instance.SelectedBattle, relativeOffset, eventNameSuffix, fromStart);
}

public static void SendEventStartAndEndOnboardingBattle(ScenarioBattle scenarioBattle, int relativeOffset, string eventNameSuffix, bool fromStart)
{
    // Start then end, both with the same computed ID.
    SendEventStartOnboardingBattle(scenarioBattle, relativeOffset, eventNameSuffix, fromStart);
    SendEventEndOnboardingBattle(scenarioBattle, relativeOffset, eventNameSuffix, fromStart);
}

public static void SendEventStartAndEndOnboardingBattle(int relativeOffset, string eventNameSuffix, bool fromStart)
{
    SendEventStartAndEndOnboardingBattle(ScenarioManager.Instance.SelectedBattle, relativeOffset, eventNameSuffix, fromStart);
}

/// <summary>
/// Step names are taken from this table by videoIndex, so only indices 0 and 1 are valid; any other
/// index throws.
/// </summary>
static string[] OnboardingIntroVideos = new string[]
{ "TARDIS Intro Video", "Doctor Intro Video" };

public static void SendEventStartOnboardingVideo(int videoIndex, string videoName)
{
    // IDs 30 + index line up with ONBOARDING_VIDEO_FIRST (30) and ONBOARDING_VIDEO_SECOND (31).
    Onboarding.SendStartOnboardingEvent(30 + videoIndex, OnboardingIntroVideos[videoIndex] );
}

public static void SendEventEndOnboardingVideo(int videoIndex, string videoName)
{
    Onboarding.SendEndOnboardingEvent(30 + videoIndex, OnboardingIntroVideos[videoIndex] );
}

/// <summary>
/// Gates the free-box branches of the box reward and box open senders below.
/// </summary>
static bool IsOpenBoxTutorial()
{
    return false;
}

/// <summary>
/// Two independent checks. Boxes with REWARDS origin are reported as an outro step of the selected
/// battle, base + 90 + 4, e.g. 1094 for tutorial battle 0.
/// </summary>
public static void SendEventStartOnboardingBoxReward( OpenBoxWndContext.Origin boxOrigin )
{
    if ( boxOrigin == OpenBoxWndContext.Origin.FREE_BOX && IsOpenBoxTutorial() )
    {
        SendStartOnboardingEvent((int)OnboardingEventType.ONBOARDING_FREE_BOX_REWARD, "Free Box Reward");
    }

    if (boxOrigin == OpenBoxWndContext.Origin.REWARDS)
    {
        SendEventStartOnboardingBattle(ONBOARDING_SEQ_OUTRO_BOX_REWARD, "Box Reward", false);
    }
}

/// <summary>
/// End counterpart of the box reward step, with the same checks and IDs.
/// </summary>
public static void SendEventEndOnboardingBoxReward( OpenBoxWndContext.Origin boxOrigin )
{
    if (boxOrigin == OpenBoxWndContext.Origin.FREE_BOX && IsOpenBoxTutorial())
    {
        SendEndOnboardingEvent((int)OnboardingEventType.ONBOARDING_FREE_BOX_REWARD, "Free Box Reward");
    }

    if (boxOrigin == OpenBoxWndContext.Origin.REWARDS)
    {
        SendEventEndOnboardingBattle(ONBOARDING_SEQ_OUTRO_BOX_REWARD, "Box Reward", false);
    }
}

/// <summary>
/// Same pattern as box reward, with relative offset 5, giving base + 95 for REWARDS boxes.
/// </summary>
public static void SendEventStartOnboardingBoxOpen( OpenBoxWndContext.Origin boxOrigin )
{
	if ( boxOrigin == OpenBoxWndContext.Origin.FREE_BOX && IsOpenBoxTutorial())
    {
        SendStartOnboardingEvent((int)OnboardingEventType.ONBOARDING_FREE_BOX_OPEN, "Free Box Open");
    }

    if (boxOrigin == OpenBoxWndContext.Origin.REWARDS)
    {
        SendEventStartOnboardingBattle(ONBOARDING_SEQ_OUTRO_BOX_OPEN, "Box Open", false);
    }
}

/// <summary>
/// End counterpart of the box open step.
/// </summary>
public static void SendEventEndOnboardingBoxOpen( OpenBoxWndContext.Origin boxOrigin )
{
    if (boxOrigin == OpenBoxWndContext.Origin.FREE_BOX && IsOpenBoxTutorial())
    {
        SendEndOnboardingEvent((int)OnboardingEventType.ONBOARDING_FREE_BOX_OPEN, "Free Box Open");
    }

    if (boxOrigin == OpenBoxWndContext.Origin.REWARDS)
    {
        SendEventEndOnboardingBattle(ONBOARDING_SEQ_OUTRO_BOX_OPEN, "Box Open", false);
    }
}

#endregion OLD CODE

/// <summary>
/// Fixed step IDs, sent as ints, so changing a value changes the ID reported for that step. NONE
/// (-1) marks menu steps that send no event.
/// </summary>
public enum OnboardingEventType
{
    NONE = -1,
    // Platform specific
    ONBOARDING_EULA_ACCEPT = 10,

    // Loading
    ONBOARDING_DOWNLOADING_ASSETS = 20,
    ONBOARDING_DOWNLOADING_DATA = 21,
    /// <summary>
    /// The video senders compute 30 + index, which lands on these two values.
    /// </summary>
    ONBOARDING_VIDEO_FIRST = 30,
    ONBOARDING_VIDEO_SECOND = 31,

    // Avatars
    ONBOARDING_DIALOGUE_TUTORIAL_INTRO      = 50,
    ONBOARDING_SELECT_AVATAR_SELECT          = 80,
    // Choose avatars
    ONBOARDING_CHOOSE_AVATAR                = 90,

    // Battle Sequential Tutorial
    ONBOARDING_SEQUENTIAL_INGAME_STAGE_OFFSET = 1000,

    ONBOARDING_SEQUENTIAL_CINEMATIC_INTRO_SAGA = 1197,

    // Battle Tutorial
    ONBOARDING_MENU_TUT_SAGA_REPEAT_CHOOSE_BATTLE              = 1204,
    ONBOARDING_MENU_TUT_SAGA_REPEAT_START_BATTLE               = 1205,

    // Battle Tutorial
    ONBOARDING_BATTLE_START_TUT    = 1108, //+Battle Index * ONBOARDING_SEQ_BATTLE_OFFSET

    // menu tutorials
    ONBOARDING_MENU_TUT_SHOP_FREE_BOX_TUTORIAL_GO_TO_SHOP                      = 1400,
    ONBOARDING_MENU_TUT_SHOP_FREE_BOX_TUTORIAL_TAP_ON_FREE_BOX                 = 1404,
    ONBOARDING_MENU_TUT_SHOP_FREE_BOX_TUTORIAL_TAP_ON_COLLECT                  = 1408,
    /// <summary>
    /// Sent by the box reward and box open senders for free boxes.
    /// </summary>
    ONBOARDING_FREE_BOX_REWARD                                                      = 1412,
    ONBOARDING_FREE_BOX_OPEN                                                        = 1416,
    ONBOARDING_MENU_TUT_SHOP_FREE_BOX_TUTORIAL_DONE                             = 1424,

    ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_ENTER_CARDS                     = 1301,
    ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_TAP_CARD                        = 1302,
    ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_TAP_UPGRADE_BUTTON              = 1303,

    ONBOARDING_MENU_TUT_QUESTS_OPEN_MENU                                       = 1406,
    ONBOARDING_MENU_TUT_QUESTS_CLAIM_QUEST                                     = 1407,

    ONBOARDING_MENU_TUT_DECK_EDIT_FIRST_STAT_UNLOCK                             = 3300,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_CARDS                                   = 3305,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DECKS_BUTTON                            = 3310,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DECK                                    = 3320,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_REMOVE_CARD                                 = 3330,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_ADD_CARD                                    = 3340,
    ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DONE_BUTTON                             = 3350,

    ONBOARDING_MENU_TUT_PHONECALLS_TUTORIAL_TAP_PHONECALLS                      = 3400,
    /// <summary>
    /// Also the base for phonecall battles, which report from 3410 + 1.
    /// </summary>
    ONBOARDING_MENU_TUT_PHONECALLS_TUTORIAL_TAP_BATTLE_BUTTON                   = 3410,

    ONBOARDING_MENU_TUT_PVP_TUTORIAL_TAP_BATTLES                               = 4000,
    ONBOARDING_MENU_TUT_PVP_TUTORIAL_TAP_BATTLE_BUTTON                         = 4010,
};

/// <summary>
/// Maps each menu tutorial step to its fixed event ID. Unlisted steps and several listed ones
/// return NONE, which the menu step senders treat as "send nothing".
/// </summary>
public static OnboardingEventType GetOnboardingEventTypeForMenuTutorial( TutorialMenuStep tutStep )
{
    switch( tutStep )
    {
    case TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS:               return OnboardingEventType.ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_ENTER_CARDS;
    case TutorialMenuStep.UPGRADE_TUT_GO_TO_CARD_UPGRADE:        return OnboardingEventType.ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_TAP_CARD;
    case TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN:          return OnboardingEventType.ONBOARDING_MENU_TUT_UPGRADE_TUTORIAL_TAP_UPGRADE_BUTTON;
    case TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_DONE:                 return OnboardingEventType.NONE; // that event was obsoleted

    case TutorialMenuStep.PHONECALLS_TUT_PHONECALLS_BTN:         return OnboardingEventType.ONBOARDING_MENU_TUT_PHONECALLS_TUTORIAL_TAP_PHONECALLS;
    case TutorialMenuStep.PHONECALLS_TUT_BATTLE_BTN:             return OnboardingEventType.ONBOARDING_MENU_TUT_PHONECALLS_TUTORIAL_TAP_BATTLE_BUTTON;

    case TutorialMenuStep.PVP_TUT_PVP_BTN:                       return OnboardingEventType.ONBOARDING_MENU_TUT_PVP_TUTORIAL_TAP_BATTLES;
    case TutorialMenuStep.PVP_TUT_BATTLE_BTN:                    return OnboardingEventType.ONBOARDING_MENU_TUT_PVP_TUTORIAL_TAP_BATTLE_BUTTON;

    case TutorialMenuStep.CREATE_DECK_TUT_REPEAT_ADD_CARD:       return OnboardingEventType.NONE; // there's no onboarding type for this step

    case TutorialMenuStep.DECK_EDIT_TUT_GO_TO_CARDS:             return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_CARDS;
    case TutorialMenuStep.DECK_EDIT_TUT_GO_TO_DECKS:             return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DECKS_BUTTON;
    case TutorialMenuStep.DECK_EDIT_TUT_CURRENT_DECK_BTN:        return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DECK;
    case TutorialMenuStep.DECK_EDIT_TUT_REMOVE_CARD:             return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_REMOVE_CARD;
    case TutorialMenuStep.DECK_EDIT_TUT_ADD_CARD:                return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_ADD_CARD;
    case TutorialMenuStep.DECK_EDIT_TUT_DONE_BTN:                return OnboardingEventType.ONBOARDING_MENU_TUT_EDIT_DECK_TUTORIAL_TAP_DONE_BUTTON;
    case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_ADD_CARD:         return OnboardingEventType.NONE; // there's no onboarding type for this step
    case TutorialMenuStep.DECK_EDIT_TUT_REPEAT_REMOVE_CARD:      return OnboardingEventType.NONE; // there's no onboarding type for this step
    case TutorialMenuStep.DECK_EDIT_FIRST_STAT_UNLOCKED:         return OnboardingEventType.ONBOARDING_MENU_TUT_DECK_EDIT_FIRST_STAT_UNLOCK;

    case TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE:         return OnboardingEventType.ONBOARDING_MENU_TUT_SAGA_REPEAT_CHOOSE_BATTLE;
    case TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE:          return OnboardingEventType.ONBOARDING_MENU_TUT_SAGA_REPEAT_START_BATTLE;

    case TutorialMenuStep.QUESTS_OPEN_MENU:                      return OnboardingEventType.ONBOARDING_MENU_TUT_QUESTS_OPEN_MENU;
    case TutorialMenuStep.QUESTS_CLAIM_QUEST:                    return OnboardingEventType.ONBOARDING_MENU_TUT_QUESTS_CLAIM_QUEST;

    case TutorialMenuStep.DAILY_DEALS_GO_TO_SHOP:                return OnboardingEventType.NONE;
    case TutorialMenuStep.DAILY_DEALS_TAP_ON_FREE_DEAL:          return OnboardingEventType.NONE;
    case TutorialMenuStep.DAILY_DEALS_DONE:                      return OnboardingEventType.NONE;

    default:                                                     return OnboardingEventType.NONE;
    }
}

public static void SendEventStartMenuTutorialStep( TutorialMenuAsset.Stage stage )
{
    // The step maps to a fixed event first; only steps with a real event type go on to the
    // repeat-saga adjustment.
    OnboardingEventType onbType = GetOnboardingEventTypeForMenuTutorial( stage.current );
    if( onbType == OnboardingEventType.NONE )
    {
        // this stage doesnt have an onboarding event
        return;
    }

    int eventType = (int)onbType;
    string battleNamePostfix = string.Empty;

    // For repeat-saga steps this may replace the fixed ID with one shifted per battle and supply a
    // battle-name suffix; -1 means keep the fixed ID.
    int repeatSagaEventType = SetupTutorialRepeatSagaEventAndAppendBattleName( stage, out battleNamePostfix );
    if( repeatSagaEventType != -1 )
    {
        eventType = repeatSagaEventType;
    }

    // The step title gets the battle-name suffix, which stays empty unless the repeat-saga path
    // applied.
    Onboarding.SendStartOnboardingEvent( eventType, stage.title + battleNamePostfix );
}

public static void SendEventEndMenuTutorialStep( TutorialMenuAsset.Stage stage )
{
    OnboardingEventType onbType = GetOnboardingEventTypeForMenuTutorial( stage.current );
    if( onbType == OnboardingEventType.NONE )
    {
        // this stage doesnt have an onboarding event
        return;
    }

    int eventType = (int)onbType;
    string battleNamePostfix = string.Empty;

    // Same adjustment as the start sender, so a start and end pair share one ID and name.
    int repeatSagaEventType = SetupTutorialRepeatSagaEventAndAppendBattleName( stage, out battleNamePostfix );
    if( repeatSagaEventType != -1 )
    {
        eventType = repeatSagaEventType;
    }

    Onboarding.SendEndOnboardingEvent( eventType, stage.title + battleNamePostfix );
}

/// returns the event type
public static int SetupTutorialRepeatSagaEventAndAppendBattleName( TutorialMenuAsset.Stage stage, out string battleNamePostfix )
{
    // Returns -1 unless the stage has a repeat count other than -1, is one of the two saga-repeat
    // steps, and the first unlocked tutorial battle is at position 3 or later.
    int eventType = -1;
    battleNamePostfix = string.Empty;

    if( stage.repeatCount == -1 )
    {
        return -1;
    }

    // All other steps return -1 before the tutorial scenario is touched.
    if( stage.current != TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE &&
        stage.current != TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE )
    {
        return -1;
    }
    
    
    if( stage.current == TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE )
    {
        eventType = (int)OnboardingEventType.ONBOARDING_MENU_TUT_SAGA_REPEAT_CHOOSE_BATTLE;
    }
    else if( stage.current == TutorialMenuStep.SAGA_TUT_REPEAT_START_BATTLE )
    {
        eventType = (int)OnboardingEventType.ONBOARDING_MENU_TUT_SAGA_REPEAT_START_BATTLE;
    }

    //calculate offeset
    Scenario tutorialScenario = ScenarioManager.Instance.FindFirstScenario( Scenario.Type.TUTORIAL );
    ScenarioBattle unlockedBattle = null;
    // Takes the first battle in list order whose state is UNLOCKED; if none is unlocked, the index
    // becomes -1 and the method returns -1.
    foreach( ScenarioBattle battle in tutorialScenario.battles )
    {
        if( battle.state == ScenarioState.UNLOCKED )
        {
            unlockedBattle = battle;
            break;
        }
    }
    // Position is treated as 1-based, so position 4 becomes index 3.
    int index = unlockedBattle == null ? -1 : unlockedBattle.position - 1; 

    // we want the 3rd unlocked battle as first, but we are adding the repeat count, so it needs to be battle 2 so the 
    // first repetition counts as battle 3
    if( index >= 2 )
    {
        // The suffix starts with a space so it can be appended straight to the stage title.
        battleNamePostfix = " " + unlockedBattle.name;
        index -= 2;
    }
    else
    {
        // Battles at position 1 or 2 give index below 2, so the caller keeps the fixed ID and
        // sends no name suffix.
        return -1;
    }

    // Example: choose step with the unlocked battle at position 4 gives index 3 - 2 = 1, so 1204 +
    // 100 = 1304.
    eventType += index * ONBOARDING_SEQ_BATTLE_OFFSET;
    return eventType;
}
};
