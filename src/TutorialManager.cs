using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene singleton running the tutorials:
/// - battle tutorials: the TutorialBattle matching the selected tutorial battle (same index in
///   tutorialAsset and in the TUTORIAL scenario) shows its stages turn by turn on the battle's
///   TutorialWidget; each stage waits for its trigger, then for its validation;
/// - contextual hints in other battles (tutorialContextualAsset);
/// - menu tutorials: sequences of TutorialMenuAsset stages (story, hand pointer), validated by the
///   menus; a validated step is kept in the general settings.
/// </summary>
public class TutorialManager : GenericComponent, IManager
{
    public enum ProgressiveFeature
    {
        MULLIGAN,
        PLAYER_ABILITY,
        ENEMY_ABILITY
    }

    public enum MenuTutorialHandType
    {
        NONE,
        HAND_TAP,
        HAND_DRAG_AND_DROP_CONTINOUS
    }

    public delegate void OnStageValidated();

    /// Cleared while a popup flow (box opening, daily login, ...) must not be interrupted.
    public static bool canActivateTutorial = true;

    private static TutorialManager ms_instance;
    public static TutorialManager Instance { get { return ms_instance; } }

    public TutorialAsset tutorialAsset;
    public TutorialContextualAsset tutorialContextualAsset;
    public TutorialMenuAsset tutorialMenuAsset;
    /// Its TutorialDnDContinous moves it in drag-and-drop stages.
    public GameObject menuTutorialHandPrefab;

    // battle tutorial
    private TutorialBattle tutorialBattle;
    private int tutorialBattleIndex = -1;
    private readonly HashSet<ProgressiveFeature> unlockedFeatures = new HashSet<ProgressiveFeature>();
    private bool allFeaturesEnabled;
    private TutorialWidget widget;
    private SideLogic stageSide;
    private List<TutorialBattle.StageSequential> stages;
    private int stageIndex;
    private int playerTurnIndex = -1;
    private int enemyTurnIndex = -1;
    private TutorialBattle.Stage currentStage;
    private OnStageValidated currentStageValidated;
    private bool startNextStage;

    // menu tutorial
    private TutorialMenuStep currentMenuStep = TutorialMenuStep.NONE;
    private bool menuTutorialOnScreen;
    private Action onSequenceFinished;
    private Gfx2DRect hand;
    private Gfx2DRect handSource;
    private Gfx2DRect handTarget;
    private readonly UnityEvent storyEntryAnimFinished = new UnityEvent();

    [NonSerialized]
    public bool storyEntryAnimEnded;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
            storyEntryAnimFinished.AddListener(() => storyEntryAnimEnded = true);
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
    }

    public void OnPostInit()
    {
    }

    void Update()
    {
        if (startNextStage)
        {
            startNextStage = false;
            TryStartStage(TutorialBattle.Trigger.ALWAYS);
        }
    }

    #region Battle tutorial

    public TutorialBattle TutorialBattle { get { return tutorialBattle; } }

    /// <summary>
    /// Index of the selected battle in the TUTORIAL scenario, -1 when it is not a tutorial battle.
    /// </summary>
    public int TutorialBattleIndex
    {
        get
        {
            Scenario tutorialScenario = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.TUTORIAL);
            ScenarioBattle battle = ScenarioManager.Instance.SelectedBattle;
            if (tutorialScenario == null || battle == null)
            {
                return -1;
            }
            return tutorialScenario.battles.FindIndex(b => ReferenceEquals(b, battle));
        }
    }

    public bool IsTutorialCompleted()
    {
        return GetFirstUncompletedTutorial() == null;
    }

    public ScenarioBattle GetFirstUncompletedTutorial()
    {
        Scenario tutorialScenario = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.TUTORIAL);
        return tutorialScenario == null ? null : tutorialScenario.battles.Find(b => b.state != ScenarioState.WON);
    }

    public void OnStartBattle()
    {
        playerTurnIndex = -1;
        enemyTurnIndex = -1;
        tutorialBattle = null;
        tutorialBattleIndex = -1;
        widget = CardGameLogic.Instance.widget.GetComponentInChildren<TutorialWidget>(true);
        if (CardGameLogic.Instance.GameType != CardGameType.TUTORIAL)
        {
            return;
        }
        tutorialBattleIndex = TutorialBattleIndex;
        if (tutorialBattleIndex >= 0 && tutorialBattleIndex < tutorialAsset.tutorialBattles.Count)
        {
            tutorialBattle = tutorialAsset.tutorialBattles[tutorialBattleIndex];
        }
    }

    public void OnEndBattle()
    {
        EndStage(false);
        stages = null;
        tutorialBattle = null;
        tutorialBattleIndex = -1;
        unlockedFeatures.Clear();
        allFeaturesEnabled = false;
    }

    public void EnableAllTutorialFeatures()
    {
        allFeaturesEnabled = true;
    }

    /// Outside tutorial battles every feature is on.
    public bool IsTutorialFeatureUnlocked(ProgressiveFeature feature)
    {
        return tutorialBattle == null || allFeaturesEnabled || unlockedFeatures.Contains(feature)
            || IsProgressiveFeaturePreviouslyUnlocked(feature);
    }

    /// <summary>
    /// Whether a tutorial battle before the current one introduced the feature.
    /// </summary>
    public bool IsProgressiveFeaturePreviouslyUnlocked(ProgressiveFeature feature)
    {
        int battleIndex = TutorialBattleIndex;
        for (int i = 0; i < battleIndex && i < tutorialAsset.tutorialBattles.Count; ++i)
        {
            List<ProgressiveFeature> features = tutorialAsset.tutorialBattles[i].battleTutorialFeatures;
            if (features != null && features.Contains(feature))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsPlayerSide(SideLogic side)
    {
        return ReferenceEquals(side, CardGameLogic.Instance.Player1);
    }

    private int TurnIndex { get { return IsPlayerSide(stageSide) ? playerTurnIndex : enemyTurnIndex; } }

    public void OnStartTurn(SideLogic side)
    {
        if (tutorialBattle == null)
        {
            return;
        }
        EndStage(false);
        stageSide = side;
        int turnIndex = IsPlayerSide(side) ? ++playerTurnIndex : ++enemyTurnIndex;
        stages = null;
        stageIndex = 0;
        if (turnIndex < tutorialBattle.turns.Count)
        {
            TutorialBattle.Turn turn = tutorialBattle.turns[turnIndex];
            stages = IsPlayerSide(side)
                ? turn.playerStage.ConvertAll(s => (TutorialBattle.StageSequential)s)
                : turn.enemystage.ConvertAll(s => (TutorialBattle.StageSequential)s);
        }
        TryStartStage(TutorialBattle.Trigger.ALWAYS);
    }

    public void OnEndTurn(SideLogic side)
    {
        if (tutorialBattle == null || !ReferenceEquals(side, stageSide))
        {
            return;
        }
        EndStage(false);
        stages = null;
    }

    private TutorialBattle.StageSequential NextStage
    {
        get { return (stages != null && stageIndex < stages.Count) ? stages[stageIndex] : null; }
    }

    /// <summary>
    /// True when the side's next stage waits for this trigger.
    /// </summary>
    public bool OnStageEventTest(TutorialBattle.Trigger trigger, SideLogic side, CardInstance card = null)
    {
        return tutorialBattle != null && currentStage == null && ReferenceEquals(side, stageSide)
            && NextStage != null && NextStage.stageMoment == trigger;
    }

    public void OnStageEvent(TutorialBattle.Trigger trigger, SideLogic side, CardInstance card = null, OnStageValidated onValidated = null)
    {
        if (OnStageEventTest(trigger, side, card))
        {
            TryStartStage(trigger);
            currentStageValidated = onValidated;
        }
    }

    private void TryStartStage(TutorialBattle.Trigger trigger)
    {
        TutorialBattle.StageSequential stage = NextStage;
        if (currentStage != null || stage == null || stage.stageMoment != trigger)
        {
            return;
        }
        if (stage.tutorialFeatures != null)
        {
            unlockedFeatures.UnionWith(stage.tutorialFeatures);
        }
        TutorialBattle.StagePlayer playerStage = stage as TutorialBattle.StagePlayer;
        if (stage is TutorialBattle.StageEnemy)
        {
            QueueBotPlan(((TutorialBattle.StageEnemy)stage).action);
        }
        ShowStage(stage, playerStage != null ? playerStage.selectType : TutorialBattle.SelectType.NONE);
        Onboarding.SendEventStartIngameSequentialTutorialStep(stage, tutorialBattleIndex, TurnIndex, stageIndex, IsPlayerSide(stageSide), stageIndex == 0);
    }

    /// <summary>
    /// Queues the enemy stage's action as the bot's next move, taken before its own decision: the
    /// first hand card of the named kind it can play, the first ally able to attack (the player's
    /// first ally or hero), or its hero ability. DO_NOTHING, or nothing that fits, queues none.
    /// </summary>
    private void QueueBotPlan(TutorialBattle.EnemyAction action)
    {
        BotVSBLogic bot = (BotVSBLogic)stageSide;
        SideLogic player = CardGameLogic.Instance.GetSideLogicOther(bot.SideType);
        BotAttackPlan plan = null;
        if (action == TutorialBattle.EnemyAction.USE_ABILITY)
        {
            plan = bot.CanPlayCard(bot.characters[0]) != SideLogic.PlayCardStatus.OK ? null
                : new BotAttackPlan(BotAttackPlan.AttackType.HERO_ABILITY, bot.characters[0], player.characters[0]);
        }
        else if (action == TutorialBattle.EnemyAction.ATTACK_ALLY_WITH_ALLY || action == TutorialBattle.EnemyAction.ATTACK_HERO_WITH_ALLY)
        {
            CardInstance attacker = bot.ingame.Items.Find(c => bot.CanPlayCard(c, SideLogic.PlayCardPurpose.MANUAL_ATTACK) == SideLogic.PlayCardStatus.OK);
            CardInstance target = action == TutorialBattle.EnemyAction.ATTACK_HERO_WITH_ALLY ? player.characters[0] : player.ingame.Items.Count > 0 ? player.ingame.Items[0] : null;
            plan = (attacker == null || target == null) ? null : new BotAttackPlan(BotAttackPlan.AttackType.ALLY_ATTACK, attacker, target);
        }
        else if (action == TutorialBattle.EnemyAction.PLAY_HAND_CARD || action >= TutorialBattle.EnemyAction.PLAY_HAND_CARD_ALLY)
        {
            CardType kind = action == TutorialBattle.EnemyAction.PLAY_HAND_CARD_ALLY ? CardType.ALLY
                : action == TutorialBattle.EnemyAction.PLAY_HAND_CARD_ENCOUNTER ? CardType.ENCOUNTER
                : action == TutorialBattle.EnemyAction.PLAY_HAND_CARD_ACTION ? CardType.ACTION : CardType.NONE;
            CardInstance card = bot.hand.ValidItems.Find(c => (kind == CardType.NONE || c.asset.cardType == kind)
                && !BotUtils.IsManaBonusCard(c) && bot.CanPlayCard(c) == SideLogic.PlayCardStatus.OK);
            plan = card == null ? null : new BotAttackPlan(BotAttackPlan.AttackType.CARD_PLAY, card, null);
        }
        if (plan != null)
        {
            bot.BotDecisionPlayCard.forcedAttackPlans.Add(plan);
        }
    }

    private void ShowStage(TutorialBattle.Stage stage, TutorialBattle.SelectType selectType)
    {
        currentStage = stage;
        currentStageValidated = null;
        widget.Show(stage, selectType, stage.detailedTargets);
        if (stage.validateType == TutorialBattle.ValidateTypes.PRESS_BUTTON_MULLIGAN_CONFIRM)
        {
            // The battle that brings the mulligan keeps its confirm button shut (MulliganWidget.
            // SetBtnConfirmActive) until its stage leads the player to it.
            MulliganWidget mulligan = CardGameLogic.Instance.SideLogicPlayer.Widget.mulligan.GetComponent<MulliganWidget>();
            mulligan.buttonContinue.GetComponent<Gfx2DWindowButton>().SetInteractive(true);
        }
        if (stage.validateType == TutorialBattle.ValidateTypes.TIMER || stage.validateType == TutorialBattle.ValidateTypes.TIMER_WITH_TAP)
        {
            StartCoroutine(ValidateAfter(stage, stage.delay));
        }
    }

    private IEnumerator ValidateAfter(TutorialBattle.Stage stage, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (ReferenceEquals(stage, currentStage))
        {
            OnStageValidate(stage.validateType);
        }
    }

    /// <summary>
    /// Ends the stage on screen if it waits for this validation; the side's next stage starts on
    /// the next frame. Returns whether it was validated.
    /// </summary>
    public bool OnStageValidate(TutorialBattle.ValidateTypes validateType)
    {
        if (currentStage == null || currentStage.validateType != validateType)
        {
            return false;
        }
        EndStage(true);
        return true;
    }

    private void EndStage(bool validated)
    {
        if (currentStage == null)
        {
            return;
        }
        TutorialBattle.Stage stage = currentStage;
        OnStageValidated onValidated = currentStageValidated;
        currentStage = null;
        currentStageValidated = null;
        widget.HideManual();

        TutorialContextualAsset.StageContextual contextual = stage as TutorialContextualAsset.StageContextual;
        if (contextual == null)
        {
            Onboarding.SendEventEndIngameSequentialTutorialStep(stage, tutorialBattleIndex, TurnIndex, stageIndex, IsPlayerSide(stageSide), stageIndex == 0);
            stageIndex++;
            startNextStage = validated;
        }
        if (onValidated != null)
        {
            onValidated();
        }
    }

    /// <summary>
    /// Shows the first unseen contextual hint of this checkpoint whose condition holds (outside
    /// tutorial battles).
    /// </summary>
    public void OnContextualEvent(TutorialContextualAsset.TriggerCheckpoint checkpoint)
    {
        if (tutorialBattle != null || currentStage != null || tutorialContextualAsset == null || widget == null)
        {
            return;
        }
        TutorialContextualAsset.StageContextual entry = tutorialContextualAsset.entries.Find(e => !e.seen && e.triggerCheckpoint == checkpoint && IsContextTrue(e.trigger, checkpoint));
        if (entry != null)
        {
            entry.seen = true;
            ShowStage(entry, TutorialBattle.SelectType.NONE);
        }
    }

    private bool IsContextTrue(TutorialContextualAsset.TriggerContext context, TutorialContextualAsset.TriggerCheckpoint checkpoint)
    {
        int level = MelmeVio.User.User.Instance.Level;
        switch (context)
        {
            case TutorialContextualAsset.TriggerContext.ALWAYS:
                return true;
            case TutorialContextualAsset.TriggerContext.ON_UNLOCK_STRENGTH:
                return level == SystemSettings.Instance.MinLevelStrength;
            case TutorialContextualAsset.TriggerContext.ON_UNLOCK_DEXTERITY:
                return level == SystemSettings.Instance.MinLevelDexterity;
            case TutorialContextualAsset.TriggerContext.ON_UNLOCK_WISDOM:
                return level == SystemSettings.Instance.MinLevelWisdom;
            case TutorialContextualAsset.TriggerContext.ON_RUN_OUT_OF_CARDS:
                return !CardGameLogic.Instance.SideLogic.deck.HasCardsToDraw();
            case TutorialContextualAsset.TriggerContext.ON_HAND_FULL:
                return checkpoint == TutorialContextualAsset.TriggerCheckpoint.DISCARD_HAND_FULL;
            default:
                return false;
        }
    }

    #endregion

    #region Menu tutorial

    public TutorialMenuStep CurrentMenuTutorialStep { get { return currentMenuStep; } }

    private TutorialMenuAsset.Stage FindMenuStage(TutorialMenuStep step)
    {
        return tutorialMenuAsset.stages.Find(s => s.current == step);
    }

    private static string ValidatedKey(TutorialMenuStep step)
    {
        return "TutorialMenuStep_" + step;
    }

    /// A step without a stage counts as validated, so it never starts.
    public bool IsStepValidated(TutorialMenuStep step)
    {
        TutorialMenuAsset.Stage stage = FindMenuStage(step);
        return stage == null || stage.isValidated || LevelManager.Instance.GetBoolKey(ValidatedKey(step));
    }

    private void SetStepValidated(TutorialMenuAsset.Stage stage)
    {
        stage.isValidated = true;
        LevelManager.Instance.SetBoolKey(ValidatedKey(stage.current), true);
    }

    /// A sequence is running (its current step may wait off screen).
    public bool IsMenuTutorialActive()
    {
        return currentMenuStep != TutorialMenuStep.NONE;
    }

    public bool IsMenuTutorialOnScreen()
    {
        return IsMenuTutorialActive() && menuTutorialOnScreen;
    }

    /// Makes the step current without showing it; StartFirstStage shows it later.
    public void ActivateTutorialMenu(TutorialMenuStep step)
    {
        currentMenuStep = step;
        TutorialMenuAsset.Stage stage = FindMenuStage(step);
        if (stage != null)
        {
            stage.status = TutorialMenuStepStatusEnum.ACTIVE;
        }
    }

    /// <summary>
    /// Starts a sequence at the step and shows it; onFinished runs when the sequence ends.
    /// </summary>
    public void StartFirstStage(TutorialMenuStep step, Action onFinished = null)
    {
        TutorialMenuAsset.Stage stage = FindMenuStage(step);
        if (stage == null || IsStepValidated(step))
        {
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        onSequenceFinished = onFinished;
        ActivateTutorialMenu(step);
        ShowMenuStage(stage);
    }

    private void ShowMenuStage(TutorialMenuAsset.Stage stage)
    {
        stage.status = TutorialMenuStepStatusEnum.ACTIVE;
        menuTutorialOnScreen = true;
        storyEntryAnimEnded = false;
        Onboarding.SendEventStartMenuTutorialStep(stage);
        if (StoryManager.Instance.IsStoryValid(stage.storyId))
        {
            // A stage with no element to tap ends once its story is dismissed.
            Action dismissed = null;
            if (stage.currentElementTutorialized == ActiveTutorialTargetIdEnum.None)
            {
                dismissed = () => ValidateStep(stage.current);
            }
            StoryManager.Instance.ShowStory(stage.storyId, null, storyEntryAnimFinished, dismissed, false, true, stage.changeStoryPosY >= 0f, stage.changeStoryPosY);
        }
        if (!StoryManager.Instance.IsStoryOnScreen())
        {
            storyEntryAnimEnded = true;
        }
        if (stage.handType != MenuTutorialHandType.NONE && hand == null && menuTutorialHandPrefab != null)
        {
            Gfx2DRect uiParent = UIManager.Instance.uiCamera.uiParent;
            hand = Instantiate(menuTutorialHandPrefab).GetComponent<Gfx2DRect>();
            hand.SetParent(uiParent);
            hand.gameObject.SetActive(true);
        }
    }

    private void HideMenuStage()
    {
        menuTutorialOnScreen = false;
        StoryManager.Instance.DismissStory();
        if (hand != null)
        {
            Util.Destroy(hand.gameObject);
            hand = null;
        }
        handSource = null;
        handTarget = null;
    }

    /// <summary>
    /// Validates the step (if current, or always with force): it is saved as done, then the
    /// sequence moves to the stage's next step (goToNext), shown at once when showNext. A repeat
    /// step stays current (goToNext false) until OnTutorialSequenceValidated. changeStoryPosY gives
    /// the next stage's story the height storyPosY.
    /// </summary>
    public void ValidateStep(TutorialMenuStep step, bool force = false, bool showNext = true, bool goToNext = true, bool changeStoryPosY = false, float storyPosY = -1f)
    {
        TutorialMenuAsset.Stage stage = FindMenuStage(step);
        if (stage == null || (!force && step != currentMenuStep))
        {
            return;
        }
        stage.status = TutorialMenuStepStatusEnum.SEEN;
        if (stage.repeatCount <= 0)
        {
            SetStepValidated(stage);
        }
        Onboarding.SendEventEndMenuTutorialStep(stage);
        HideMenuStage();
        if (!goToNext)
        {
            return;
        }
        TutorialMenuAsset.Stage next = FindMenuStage(stage.next);
        if (next == null)
        {
            OnTutorialSequenceValidated();
            return;
        }
        next.changeStoryPosY = changeStoryPosY ? storyPosY : -1f;
        ActivateTutorialMenu(next.current);
        if (showNext)
        {
            ShowMenuStage(next);
        }
    }

    /// <summary>
    /// A repeated step counts one more showing; after repeatCount it is done.
    /// </summary>
    public void IncrementShowCount(TutorialMenuStep step)
    {
        TutorialMenuAsset.Stage stage = FindMenuStage(step);
        if (stage == null)
        {
            return;
        }
        stage.showCount++;
        if (stage.showCount >= stage.repeatCount)
        {
            SetStepValidated(stage);
        }
    }

    /// <summary>
    /// Ends the running sequence.
    /// </summary>
    public void OnTutorialSequenceValidated()
    {
        HideMenuStage();
        currentMenuStep = TutorialMenuStep.NONE;
        Action onFinished = onSequenceFinished;
        onSequenceFinished = null;
        if (onFinished != null)
        {
            onFinished();
        }
    }

    public bool IsHandPrefabInstantiated()
    {
        return hand != null;
    }

    public void SetPositionToMenuTutorialWidgetHand(Gfx2DRect target)
    {
        if (hand == null)
        {
            return;
        }
        handSource = null;
        handTarget = null;
        SetContinousHandAnimation();
        hand.position = target.position;
        hand.RefreshLayout();
    }

    public void SetContinousHandSource(Gfx2DRect source)
    {
        handSource = source;
    }

    public void SetContinousHandTarget(Gfx2DRect target)
    {
        handTarget = target;
    }

    /// (Re)starts the hand going from source to target; it stays put until both are known.
    public void SetContinousHandAnimation()
    {
        TutorialDnDContinous dnd = hand == null ? null : hand.GetComponent<TutorialDnDContinous>();
        if (dnd != null)
        {
            dnd.Setup(handSource, handTarget);
        }
    }

    #endregion
}
