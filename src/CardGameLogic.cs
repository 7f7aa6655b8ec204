/*
 * Runs the lifecycle of one battle as a singleton component and routes most game queries to the
 * active game-type object. OnEnable instantiates one GameTypeLogic per prefab, once. Enter calls
 * StartGame, which resets battle state, activates the game type matching LevelManager's GameType,
 * rolls a location and picks the first player; Exit tears this down again. gameTypeCurrent is set
 * only between those two calls, so Player1, SideLogic and the winner lookups are valid only then.
 * Side-relative queries given SideType.BOTH are split into CURRENT and OTHER calls and their
 * results combined.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardGameLogic : MonoBehaviour
{
    //Input
    public List<GameTypeLogic> gameModePrefabs;
    private List<GameTypeLogic> gameTypeObjects;
    private GameTypeLogic gameTypeCurrent;

    public CardGameWidget widget;

    private CardHelpers cardHelpers;

    //injected
    public CardGameAsset CardGameAsset { get { return LevelManager.Instance.cardGameAsset; } }

    // Log System
    [System.Serializable]
    public class LogLine
    {
        public string text;
        public Color color;

        public LogLine(string text_, Color color_)
        {
            text = text_;
            color = color_;
        }
    }

    //[Need] Static Access to the instance
    static private CardGameLogic ms_instance = null;
    static public CardGameLogic Instance { get { return ms_instance; } }

    //[Need to Call Pause/Resume]

    //[DynamicState]
    [System.NonSerialized] private bool m_InGame;
    /// <summary>
    /// Set by OnGameEnd, Exit and OnDisable, and cleared only by StartGame.
    /// </summary>
    [System.NonSerialized] private bool m_BattleFinished;
    [System.NonSerialized] private bool m_IsWinDebugBtnPressed;
    [System.NonSerialized] private bool m_IsLoseDebugBtnPressed;
    /// <summary>
    /// Public flags; StartGame clears both, and EnterIntro and ExitIntro also drive m_IsInIntro.
    /// </summary>
    [System.NonSerialized] public bool m_IsInGameSymHandOff;
    [System.NonSerialized] public bool m_IsInIntro;    

    //[Refs](Spawned during gameplay)
    public LocationCardEntity location;

    /// <summary>
    /// The side chosen by the game type in StartGame, reset to null by both StartGame and Exit;
    /// IsFirst compares against it by reference.
    /// </summary>
    private SideLogic m_firstPlayer;

    /// <summary>
    /// Stores only the SideType of the active side, not its SideLogic reference; NONE means no side
    /// is active.
    /// </summary>
    [System.NonSerialized] private SideType m_CurrentSide = SideType.NONE;

    // Log system
    public List<LogLine> logLines;

    public List<CardInstance> cardsPlayed;

    //Replay
    public ulong battlePlayId;
    [System.NonSerialized]
    public bool restartCounter;

    //shall corpses be discarded at destruction or not?
    private bool canDiscardCorpses;

    public CardHelpers CurrentCardHelpers()
    {
        return cardHelpers;
    }

    // ---

    public GameTypeLogic GameTypeObject
    {
        // Asserts that a game type is active, which holds only between StartGame and Exit.
        get { Util.Assert(gameTypeCurrent != null); return gameTypeCurrent; }
    }

    public bool IsCurrent(GameTypeLogic gameTypeObject)
    {
        // Identity comparison, so only the exact active instance matches.
        return object.ReferenceEquals(gameTypeCurrent, gameTypeObject);
    }

    public CardGameType GameType { get { return GameTypeObject.Type; } }

    public SideLogic Player1 { get { return GameTypeObject.player1; } }
    public SideLogic Player2 { get { return GameTypeObject.player2; } }

    public SideLogic WinnerSideLogic { get { return GetSideLogic(GameTypeObject.GetWinner()); } }
    /// <summary>
    /// The loser is the side opposite the winner reported by the game type.
    /// </summary>
    public SideLogic LoserSideLogic { get { return GetSideLogicOther(GameTypeObject.GetWinner()); } }

    public SideLogic GetOtherPlayer(SideLogic player)
    {
        // Anything that is not Player1, including null, maps to Player1.
        if (player == Player1)
            return Player2;
        return Player1;
    }

    /////////////////////
    // PUBLIC METHODS  //
    /////////////////////

    //
    // Monobehaviour Events
    //
    void Awake()
    {
        //Singleton pattern
        if(ms_instance != null)
        {
            // DestroyImmediate on this removes only the duplicate component, not its GameObject,
            // and the first instance stays registered.
            DestroyImmediate(this);
        }
        else
        {
            ms_instance = this;
        }
    }

    void OnDestroy()
    {
        // Clears the static reference only when this is the registered instance, so destroying a
        // duplicate leaves it intact.
        if(object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    void OnDisable()
    {
        // Disabling mid-battle marks the battle as not running and finished.
        m_InGame = false;
        m_BattleFinished = true;
    }

    void OnEnable()
    {
        if(gameTypeObjects == null)
        {
            gameTypeObjects = new List<GameTypeLogic>();
        }

        // Game type objects are created only once and reused by later enables, while cardHelpers
        // below is replaced on every enable.
        if(gameTypeObjects.Count <= 0)
        {
            Gfx2DElement parent = gameObject.GetComponent<Gfx2DRect>().parentElement;

            foreach (GameTypeLogic gameModePrefab in gameModePrefabs)
            {
                Util.Assert(gameModePrefab != null);

                GameTypeLogic gameTypeObject = GameObject.Instantiate(gameModePrefab);
                // Each instance is placed under the same Gfx2D parent as this object's own
                // Gfx2DRect.
                gameTypeObject.gameObject.GetComponent<Gfx2DRect>().SetParent(parent);
                gameTypeObjects.Add(gameTypeObject);
            }
        }

        //Game Entities
        cardHelpers = new CardHelpers();
    }

    public void StartGame()
    {
        Debug.Log("CardGameLogic.StartGame: QualityLEvel="+QualitySettings.names[QualitySettings.GetQualityLevel()]);

        // Prepare battle to free up as much memory as possible.
        Resources.UnloadUnusedAssets();

        // The pad settings apply only when the widget carries a PadCollectorComponent.
        var padCollector = widget.GetComponent<PadCollectorComponent>();
        if (padCollector != null)
        {
            padCollector.Apply();
        }

        // because of pad layout settings which changes the card size
        UIManager.Instance.uiCamera.uiParent.RefreshLayout(true);

        // Reset state
        canDiscardCorpses = true;
        // Per-battle reset; logLines and cardsPlayed get fresh lists, so entries from an earlier
        // battle are dropped.
        m_InGame = true;
        m_BattleFinished = false;
        m_IsInIntro = false;
        m_IsInGameSymHandOff = false;
        logLines = new List<LogLine>();
        cardsPlayed = new List<CardInstance>();
        m_firstPlayer = null;

        // Setup game type
        gameTypeCurrent = gameTypeObjects.Find((gt)=> { return gt.Type == LevelManager.Instance.GameType; });

        // Requires a prefab whose Type equals LevelManager's GameType, since Find returns null
        // otherwise.
        Util.Assert(gameTypeCurrent != null);

        // Only the chosen game type object stays active; all the others are deactivated.
        gameTypeObjects.ForEach((gt)=>{gt.gameObject.SetActive(object.ReferenceEquals(gt,gameTypeCurrent));});

        // Roll location
        location = new LocationCardEntity(null);

        var availableLocations = CardManager.Instance.cardManagerAsset.AvailableLocations;
        // Picks a random entry from the available locations. If its card is not a
        // CardLocationAsset, location stays empty.
        DeckCard locationToCreate = RandomUtil.RandomElement(availableLocations);
        if (locationToCreate.card is CardLocationAsset)
        {
            location.Add(locationToCreate.card.CreateInstance(null, locationToCreate.slotId));
        }

        // The holder is activated before SetWidgets and only then switched to the useLocations
        // flag, so widgets are set on an active holder even when locations end up hidden.
        widget.locationHolder.gameObject.SetActive(true);
        location.SetWidgets(widget.locationHolder, widget.cardTemplate.gameObject);
        widget.locationHolder.gameObject.SetActive(CardGameAsset.useLocations);

        // Determine first player
        m_firstPlayer = gameTypeCurrent.ChooseFirstPlayer();
        
        // Setup game type
        gameTypeCurrent.Setup(widget);

        // because of pad layout settings which changes the card size
        UIManager.Instance.uiCamera.uiParent.RefreshLayout(true);
    }

    public void OnGameEnd()
    {
        m_BattleFinished = true;

        if (widget.abilitySupport != null)
        {
            widget.abilitySupport.Exit();
        }
    }

    public CardInstance CurrentCard
    {
        // Reads and writes the current card on the active side's logic, not on this object.
        get { return this.SideLogic.CurrentCard; }
        set { this.SideLogic.CurrentCard = value; }
    }

    public SideLogic SideLogic
    {
        get { return GameTypeObject.SideLogic; }
    }

    public PlayerLogic SideLogicPlayer
    {
        get
        {
            // Valid only when the active side is a PlayerLogic; for any other SideLogic type the
            // assert fires.
            var side = this.SideLogic as PlayerLogic;
            Util.Assert(side != null);
            return side;
        }
    }

    public SideLogic SideLogicOther
    {
        get { return GameTypeObject.SideLogicOther; }
    }

    //[Public Accessors]
    public bool IsGameRunning()
    {
        return m_InGame;
    }

    public bool IsBattleFinished()
    {
        return m_BattleFinished;
    }

    public bool IsWinDebugBtnPressed()
    {
        return m_IsWinDebugBtnPressed;
    }

    public bool IsLoseDebugBtnPressed()
    {
        return m_IsLoseDebugBtnPressed;
    }

    public void SetWinDebugBtnPressed(bool isPressed)
    {
        m_IsWinDebugBtnPressed = isPressed;
    }

    public void SetLoseDebugBtnPressed(bool isPressed)
    {
        m_IsLoseDebugBtnPressed = isPressed;
    }

    public SideLogic GetSideLogic(SideType sideType)
    {
        return GameTypeObject.GetSideLogic(sideType);
    }

    public SideLogic GetSideLogicOther(SideType sideType)
    {
        return GameTypeObject.GetSideLogicOther(sideType);
    }

    public T GetSideLogic<T>(SideType sideType) where T : SideLogic
    {
        return GetSideLogic(sideType) as T;
    }

    public void OnEnterIngameCard(CardInstance card, SideType sideOwner)
    {
        GameTypeObject.OnEnterIngameCard(card, sideOwner);
    }

    public void OnExitIngameCard(CardInstance card, SideType sideOwner)
    {
        GameTypeObject.OnExitIngameCard(card, sideOwner);
    }

    public void OnChangeLocation(CardInstance oldLocation, CardInstance newLocation)
    {
        GameTypeObject.OnChangeLocation(oldLocation, newLocation);
    }

    // This is called by Context.
    public void Enter()
    {
        // StartGame does the setup; the layout refresh, tutorial notice and widget resume follow
        // it in this order.
        StartGame();

        UIManager.Instance.uiCamera.uiParent.RefreshLayout(true);

        TutorialManager.Instance.OnStartBattle();

        widget.OnResume();
        widget.ShowOnScreenDebug();
    }

    // This is called by Context.
    public void Exit()
    {
        // Must follow StartGame, since location and gameTypeCurrent set there are used here.
        // Afterwards, members that go through GameTypeObject assert until the next StartGame.
        TutorialManager.Instance.OnEndBattle();

        // cleanup
        m_InGame = false;
        m_BattleFinished = true;

        // Hide location widget
        location.SetWidgets(null, null);
        location = null;

        m_firstPlayer = null;

        Util.Assert(gameTypeObjects != null && gameTypeObjects.Count > 0);
        Util.Assert(gameTypeCurrent != null);

        gameTypeCurrent.Exit();
        // The game type object is only deactivated, not destroyed, so OnEnable's list keeps it for
        // later battles.
        gameTypeCurrent.gameObject.SetActive(false);
        gameTypeCurrent = null;
    }

    public string GetLastLogLineText()
    {
        // With no log lines yet, the text is empty and the colour is red.
        if (logLines.Count <= 0)
            return string.Empty;
        return logLines[logLines.Count - 1].text;
    }

    public Color GetLastLogLineColor()
    {
        if (logLines.Count <= 0)
            return Color.red;
        return logLines[logLines.Count - 1].color;
    }

    public bool GameIsIdle()
    {
        // Idle means the active side is not playing effects; the check reads through the static
        // Instance rather than this.
        return !Instance.SideLogic.IsPlayingEffects;
    }

    public bool CanEnterIntro()
    {
        // False once HasSeenIntro is set by ExitIntro, and also while an intro is running.
        return !LevelManager.Instance.HasSeenIntro && !m_IsInIntro;
    }

    public bool IsIntroOver()
    {
        return !m_IsInIntro;
    }
    public void EnterIntro()
    {
        m_IsInIntro = true;
    }
    public void ExitIntro()
    {
        m_IsInIntro = false;
        LevelManager.Instance.HasSeenIntro = true;
    }

    public void SetCurrent(SideLogic sideLogic)
    {
        // Null clears the active side to NONE.
        m_CurrentSide = sideLogic == null ? SideType.NONE : sideLogic.SideType;
    }

    public bool IsCurrent(SideLogic sideLogic)
    {
        return sideLogic != null && m_CurrentSide == sideLogic.SideType;
    }

    public bool IsBotCurrent()
    {
        // True when the player whose SideType matches the active side is a bot; when no player
        // matches, the result is false.
        return (Player1.SideType == m_CurrentSide && Player1.IsBot()) || (Player2.SideType == m_CurrentSide && Player2.IsBot());
    }

    public bool IsAnyPlayerActive()
    {
        return m_CurrentSide != SideType.NONE;
    }

    public void OnPause()
    {
        // Requires a running game. When not running, the call trips the assert and returns without
        // touching the widget.
        Util.Assert(m_InGame);

        if (!m_InGame)
        {
            return;
        }

        m_InGame = false;
        widget.OnPause();
    }

    public void OnResume()
    {
        // Mirrors OnPause: the call returns unchanged when the game is already running.
        Util.Assert(!m_InGame);

        if (m_InGame)
        {
            return;
        }

        m_InGame = true;
        widget.OnResume();
    }

    public CardListItem FindCardWidget(CardInstance cardInst)
    {
        Util.Assert(cardInst != null);

        // Delegates to the card's own side, so the card must have a sideLogic.
        return cardInst.sideLogic.FindCardWidget(cardInst);
    }

    public SideLogic GetRelativeSide(SideType sideType, EntityInstance relativeSide)
    {
        // Without a relative entity, or when that entity has no side logic, the active side is
        // used whatever sideType says.
        return relativeSide == null || relativeSide.sideLogic == null ? Instance.SideLogic : relativeSide.GetSideLogic(sideType);
    }

    public List<UISelectable> FindSelectableItems(CardTarget targetType, CardSubType cardSubType, SideType sideType, EntityInstance relativeSide, EntityInstance excludeEntity)
    {
        if (sideType == SideType.BOTH)
        {
            List<UISelectable> selectables = new List<UISelectable>();
            // BOTH is expanded into CURRENT then OTHER, so the combined list holds the current
            // side's items first.
            selectables.AddRange(FindSelectableItems(targetType, cardSubType, SideType.CURRENT, relativeSide, excludeEntity));
            selectables.AddRange(FindSelectableItems(targetType, cardSubType, SideType.OTHER, relativeSide, excludeEntity));
            return selectables;
        }
        else
        {
            SideLogic sideLogic = GetRelativeSide(sideType, relativeSide);
            return sideLogic.FindSelectableItems(targetType, cardSubType, excludeEntity);
        }
    }

    public void CollectTargets(CardActionSelection selection, SideType sideType, EntityInstance relativeTo, CardTarget targetType, ChooseType chooseType, CardSubType cardSubType, bool excludeCurrent)
    {
        if (sideType == SideType.BOTH)
        {
            // BOTH runs CURRENT then OTHER, and both add into the same selection.
            CollectTargets(selection, SideType.CURRENT, relativeTo, targetType, chooseType, cardSubType, excludeCurrent);
            CollectTargets(selection, SideType.OTHER, relativeTo, targetType, chooseType, cardSubType, excludeCurrent);
        }
        else
        {
            SideLogic sideLogic = GetRelativeSide(sideType, relativeTo);
            Util.Assert(sideLogic != null);
            sideLogic.CollectSideTargets(selection, relativeTo, targetType, chooseType, cardSubType, excludeCurrent);
        }
    }

    public bool IsFirst(SideLogic testLogic)
    {
        return object.ReferenceEquals(m_firstPlayer, testLogic);
    }

    public bool IsPlayerFirst()
    {
        // Calls GameTypeObject, so this is valid only during a battle.
        return object.ReferenceEquals(m_firstPlayer, GameTypeObject.player1);
    }

    public void SetEnableDiscardCorpses(bool bValue)
    {
        // StartGame resets this to true for each battle.
        canDiscardCorpses = bValue;
    }

    public bool CanDiscardCorpses()
    {
        return canDiscardCorpses;
    }

    public void HideInfo()
    {
        // Closes both the own-hand card details and the enemy card details panels.
        widget.cardDetails.HideCardFromHandDetails();
        widget.cardDetailsEnemy.OnCardDetailsOK();
    }
}
