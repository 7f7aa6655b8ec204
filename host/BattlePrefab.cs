/*
 * Builds the battle's objects in code and hands them out by path. Register maps each path to a
 * factory, and AddToMainScene fills the scene's LevelManager, CardViewManager and WindowManager
 * with the battle's templates and windows. The table's factory loads the three game types through
 * Resources.Load under the names Register gave them, and each game type builds its two sides and
 * their halves of the table from shared helpers. Rect is the base of every piece, and Card, Row
 * and List build on it. Saved runs over a finished tree so its components' null public UnityEvent
 * fields hold empty events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEditor.Events;

/// <summary>
/// The battle prefab as the editor would have saved it (LevelManager.cardGameResource): the table
/// (CardGameLogic, CardGameWidget) and, as prefabs of their own, one game type per kind of battle
/// with its two sides, their state machines and their halves of the table. Positions are canvas
/// units of a 1920x1080 screen; missing art is left to the engine stand-in's blank placeholders.
/// </summary>
public static class BattlePrefab
{
    /// <summary>
    /// CardGamePath is both a registered path and the path AddToMainScene gives
    /// LevelManager.cardGameResource, so the two agree only while both read this constant.
    /// </summary>
    public const string CardGamePath = "Assets/Resources/Battle/CardGame.prefab";
    /// <summary>
    /// Read by the table through widget.charDefeatPrefab; being private, it is registered and
    /// referred to only in this class.
    /// </summary>
    const string DefeatedCharPath = "Assets/Resources/Battle/DefeatedChar.prefab";

    /// <summary>
    /// Size of a card in canvas units; rows, slots, effect icons and detail views are laid out from
    /// it, e.g. the card details use twice it, 276 by 400.
    /// </summary>
    static readonly Vector2 CardSize = new Vector2(138f, 200f);
    /// <summary>
    /// Heroes are 50 taller than cards, so a side's hero row is 250 high where its card rows are
    /// 200.
    /// </summary>
    static readonly Vector2 HeroSize = new Vector2(200f, 250f);

    /// <summary>
    /// Nothing here builds an object; each entry passes a factory. The three game types must be
    /// registered under the names BuildCardGame passes to Resources.Load.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterPrefab(CardGamePath, BuildCardGame);
        // The two entries under a full Assets path are the ones reached through ResourceGeneric
        // paths; the short names are the ones this class loads with Resources.Load.
        EngineHost.RegisterPrefab(DefeatedCharPath, () => Rect("DefeatedChar", null, 0, 0, HeroSize.x, HeroSize.y).gameObject.AddComponent<DefeatedChar>().gameObject);
        EngineHost.RegisterPrefab("Battle/DrawCardTransport", Transport);
        // The damage and heal effects share one shape, a card-sized rect with SimpleCardFX, and
        // differ only in their name.
        EngineHost.RegisterPrefab("Battle/DamageFX", () => Rect("DamageFX", null, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<SimpleCardFX>().gameObject);
        EngineHost.RegisterPrefab("Battle/HealFX", () => Rect("HealFX", null, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<SimpleCardFX>().gameObject);
        EngineHost.RegisterPrefab("Battle/AttributeFX", () => Rect("AttributeFX", null, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<SimpleCardAttributeFX>().gameObject);
        // The stun effect is a card-sized ThresholdAttCardFx, which IngameView loads as
        // stunnedEffectPrefab.
        EngineHost.RegisterPrefab("Battle/StunnedFX", () => Rect("StunnedFX", null, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<ThresholdAttCardFx>().gameObject);
        EngineHost.RegisterPrefab("Battle/TutorialHint", () => Rect("TutorialHint", null, 0, 0, 120, 120).gameObject.AddComponent<Gfx2DMesh_Sprite>().gameObject);
        EngineHost.RegisterPrefab("Battle/TutorialHandMoving", () => Rect("TutorialHandMoving", null, 0, 0, 120, 120).gameObject.AddComponent<TutorialDnDContinous>().gameObject);
        EngineHost.RegisterPrefab("Battle/TutorialDetail", TutorialDetail);
        // The two coin faces are 200 by 200 and fade through Faded; Mulligan uses heads as
        // coinFXPrefab and tails as coinReverseFXPrefab.
        EngineHost.RegisterPrefab("Battle/CoinHeads", () => Faded(Rect("CoinHeads", null, 0, 0, 200, 200)).gameObject);
        EngineHost.RegisterPrefab("Battle/CoinTails", () => Faded(Rect("CoinTails", null, 0, 0, 200, 200)).gameObject);
        // Each game type pairs a player class with an opponent class and their SideType values;
        // the symmetric type uses PlayerSymLogic for both sides, told apart only by PLAYER_SYM1
        // and PLAYER_SYM2.
        EngineHost.RegisterPrefab("Battle/GameTypeVSBot", () => GameType<GameTypeVSBotLogic, PlayerVSBLogic, BotVSBLogic>(SideType.PLAYER_VSB, SideType.BOT_VSB));
        EngineHost.RegisterPrefab("Battle/GameTypeTutorial", () => GameType<GameTypeTutorialLogic, PlayerTutorialLogic, BotTutorialLogic>(SideType.PLAYER_TUT, SideType.BOT_TUT));
        EngineHost.RegisterPrefab("Battle/GameTypeSym", () => GameType<GameTypeSymLogic, PlayerSymLogic, PlayerSymLogic>(SideType.PLAYER_SYM1, SideType.PLAYER_SYM2));
    }

    /// <summary>
    /// What the main scene holds for the battle: the level's battle prefab and rules, the card
    /// views and highlights the table's cards show, and the battle's windows (pause, win, lose).
    /// </summary>
    public static void AddToMainScene()
    {
        // FindObjectOfType returns null when the scene has no LevelManager, and the next line
        // would then throw, so the main scene has to be built before this runs.
        LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();
        levelManager.cardGameResource = new ResourceGeneric { path = CardGamePath };
        levelManager.cardGameAsset = EngineHost.LoadAsset<CardGameAsset>("Battle/CardGameAsset");

        GameObject holder = new GameObject("BattleTemplates");
        // Templates go under an inactive holder, so they are inactive in the hierarchy and their
        // components get no Awake or OnEnable while they wait to be copied.
        holder.SetActive(false);
        CardViewManager views = UnityEngine.Object.FindObjectOfType<CardViewManager>();
        // A card info asset the scene already set is kept; only a missing one is loaded.
        if (views.cardInfoAsset == null)
        {
            views.cardInfoAsset = EngineHost.LoadAsset<CardInfoAsset>("Cards/CardInfoAsset");
        }
        // This one card view and one highlight serve as the prefabs of every CardViewConfig filled
        // below.
        GameObject view = Rect("CardView", holder.transform, 0, 0, CardSize.x, CardSize.y).gameObject;
        view.AddComponent<CardView>();
        GameObject highlight = Rect("Highlight", holder.transform, 0, 0, CardSize.x, CardSize.y).gameObject;
        highlight.AddComponent<CardViewColorSelection>();
        // Type.GetFields() with no flags returns public fields, so each public CardViewConfig
        // field left null gets its own config holding the same two prefabs; one already set is
        // left as it was.
        foreach (System.Reflection.FieldInfo f in typeof(CardViewManager).GetFields())
        {
            if (f.FieldType == typeof(CardViewConfig) && f.GetValue(views) == null)
            {
                f.SetValue(views, new CardViewConfig { cardViewPrefab = view, cardSelectionPrefab = highlight });
            }
        }

        List<WindowManager.WindowDef> windows = UnityEngine.Object.FindObjectOfType<WindowManager>().windows;
        // The pause window covers the whole 1920 by 1080 canvas; its buttons come from Button,
        // each starting at 0,0 with 160 by 80.
        PauseWndContent pause = Rect("pauseMenu", holder.transform, 0, 0, 1920, 1080).gameObject.AddComponent<PauseWndContent>();
        // Only the Quit button's rect is kept on the window; Resume and Restart are reached only
        // through their listeners.
        pause.quitButton = Button(pause.transform, "Quit", pause.OnQuitPressed).Rect2D;
        Button(pause.transform, "Resume", pause.OnResumePressed);
        Button(pause.transform, "Restart", pause.OnRestartPressed);
        // The music and sound entries are MenuOptionsMenuEntry objects whose onClick is wired to
        // the window's OnBtnMusic and OnBtnSFX.
        pause.menuMusic = Rect("Music", pause.transform, 0, 0, 100, 50).gameObject.AddComponent<MenuOptionsMenuEntry>();
        UnityEventTools.AddPersistentListener(pause.menuMusic.onClick, pause.OnBtnMusic);
        pause.menuSFX = Rect("Sfx", pause.transform, 0, 0, 100, 50).gameObject.AddComponent<MenuOptionsMenuEntry>();
        UnityEventTools.AddPersistentListener(pause.menuSFX.onClick, pause.OnBtnSFX);
        // Shown only with the debug menus: win, lose, and the wipe of the progress once confirmed.
        pause.debugButtonsList = Rect("Debug", pause.transform, 0, 0, 480, 80);
        Button(pause.debugButtonsList.transform, "Win", pause.OnDBGWin);
        Button(pause.debugButtonsList.transform, "Lose", pause.OnDBGLose);
        Button(pause.debugButtonsList.transform, "Reset", pause.OnResetPressed);
        // onResetOK gets its event here rather than from Saved, because its listener has to be
        // added now and Saved runs only at the end; the Reset button calls OnResetPressed, while
        // OnResetConfirmed hangs on this event.
        pause.onResetOK = new UnityEvent();
        UnityEventTools.AddPersistentListener(pause.onResetOK, pause.OnResetConfirmed);
        // Window drops any entry the scene already had for pauseMenu before adding this one, so
        // the id is listed once.
        Window(windows, "pauseMenu", pause);

        WinMenuWndContent win = Rect("winMenu", holder.transform, 0, 0, 1920, 1080).gameObject.AddComponent<WinMenuWndContent>();
        // The full-screen touch area and the Ok button call different handlers, OnDismiss and
        // OnOk.
        win.touchArea = Button(win.transform, "TouchArea", win.OnDismiss).gameObject;
        Button(win.transform, "Ok", win.OnOk);
        win.winAttWidget = Rect("Attributes", win.transform, 660, 300, 600, 100).gameObject.AddComponent<WinAttributesWidget>();
        win.winAttWidget.attWidgets = new List<WinAttributesWidget.WindAttribute>();
        // The four attributes get one entry each, in this order; every support rect starts at 0,0
        // with 150 by 100.
        foreach (AttType att in new[] { AttType.HEALTH, AttType.STRENGTH, AttType.DEXTERITY, AttType.WISDOM })
        {
            Gfx2DRect support = Rect(att.ToString(), win.winAttWidget.transform, 0, 0, 150, 100);
            // Value and Delta split the 100-high support into two 50-high rects at y 0 and y 50;
            // the upgrade effect goes under the holder, not the support, so it stays an inactive
            // template.
            win.winAttWidget.attWidgets.Add(new WinAttributesWidget.WindAttribute
            {
                attType = att,
                attSupport = support,
                attValue = Rect("Value", support.transform, 0, 0, 150, 50).gameObject.AddComponent<Gfx2DMesh_Text>(),
                attLevelUpDelta = Rect("Delta", support.transform, 0, 50, 150, 50).gameObject.AddComponent<Gfx2DMesh_Text>(),
                attUpgradeFXPrefab = Rect("UpgradeFX", holder.transform, 0, 0, 150, 100).gameObject,
            });
        }
        Window(windows, "winMenu", win);

        MenuWindowContent lose = Rect("loseMenu", holder.transform, 0, 0, 1920, 1080).gameObject.AddComponent<MenuWindowContent>();
        // The lose window's only button leads back to the menu through
        // LevelManager.Instance.GoToMenuAfterRewards(true).
        Button(lose.transform, "Ok", () => LevelManager.Instance.GoToMenuAfterRewards(true));
        Window(windows, "loseMenu", lose);
        // Saved runs last so it reaches all three windows and the card templates; it fills only
        // null events, so the ones given listeners above keep them.
        Saved(holder);
    }

    // ---- the table ----
    static GameObject BuildCardGame()
    {
        // The table sits in the prefab's root, so the game types it puts beside it go with the root.
        Gfx2DRect main = Rect("CardGameMain", null, 0, 0, 1920, 1080);
        // CardGame fills the same 1920 by 1080 as its parent, and every table component sits on
        // it, not on CardGameMain.
        Gfx2DRect root = Rect("CardGame", main.transform, 0, 0, 1920, 1080);
        CardGameWidget widget = root.gameObject.AddComponent<CardGameWidget>();
        CardGameLogic logic = root.gameObject.AddComponent<CardGameLogic>();
        root.gameObject.AddComponent<MelmeVio.CameraEffectsManager>();
        root.gameObject.AddComponent<DebugUtil>();
        // Logic and widget share one object; the logic reaches the widget through this field.
        logic.widget = widget;
        // The game types are loaded by the names Register gave them, in this order; nothing here
        // picks one.
        logic.gameModePrefabs = new List<GameTypeLogic>
        {
            Resources.Load<GameTypeLogic>("Battle/GameTypeVSBot"),
            Resources.Load<GameTypeLogic>("Battle/GameTypeTutorial"),
            Resources.Load<GameTypeLogic>("Battle/GameTypeSym"),
        };

        // CardTemplate is built without attack, so it gets a plain CardView, and is disabled right
        // after.
        widget.cardTemplate = Card<CardListItem>(root.transform, "CardTemplate", false);
        widget.cardTemplate.gameObject.SetActive(false);
        // The location slot is one card at x 1600, y 440, right of the board rows, which end at x
        // 1500.
        widget.locationHolder = Rect("Location", root.transform, 1600, 440, CardSize.x, CardSize.y);
        // The player's and the enemy's card details are built alike, each a full-screen widget
        // with a double-size card.
        widget.cardDetails = Details(root.transform, "CardDetails");
        widget.cardDetailsEnemy = Details(root.transform, "CardDetailsEnemy");
        // The ability pointer spans the whole canvas with a 40 by 40 PointerEnd inside it, and
        // starts disabled.
        widget.abilitySupport = Rect("AbilityPointer", root.transform, 0, 0, 1920, 1080).gameObject.AddComponent<CardAbilitySupport>();
        widget.abilitySupport.pointerEnd = Rect("PointerEnd", widget.abilitySupport.transform, 0, 0, 40, 40);
        widget.abilitySupport.gameObject.SetActive(false);
        // Only the path is stored here; DefeatedCharPath is the entry Register gave a hero-sized
        // DefeatedChar.
        widget.charDefeatPrefab = new ResourceGeneric { path = DefeatedCharPath };
        widget.charDefeatHolderRect = Rect("DefeatHolder", root.transform, 0, 0, 1920, 1080);

        // Button makes a 160 by 80 rect at 0,0; the next two lines move it to 1720,480 and make it
        // 160 by 120, and the highlight takes the same place.
        widget.endTurnButton = Button(root.transform, "EndTurn", widget.OnEndTurnPressed).Rect2D;
        widget.endTurnButton.position = new Vector2(1720, 480);
        widget.endTurnButton.size = new Vector2(160, 120);
        widget.endTurnButtonHighlight = Rect("Highlight", widget.endTurnButton.transform, 1720, 480, 160, 120);
        // The pause button ends exactly at the canvas edges, 1840 + 80 = 1920 and 1000 + 80 =
        // 1080. Its windowId pauseMenu matches the id AddToMainScene registers the pause window
        // under.
        MainMenuButton pause = Rect("PauseButton", root.transform, 1840, 1000, 80, 80).gameObject.AddComponent<MainMenuButton>();
        pause.windowId = "pauseMenu";
        // The window button is added here rather than through Button, since the object already
        // carries the MainMenuButton whose OnPressed the click calls.
        UnityEventTools.AddPersistentListener(pause.gameObject.AddComponent<Gfx2DWindowButton>().onClick, pause.OnPressed);
        // pauseButton is the rect that Rect put on the same object, found again with GetComponent.
        widget.pauseButton = pause.GetComponent<Gfx2DRect>();
        widget.speedUpButton = Rect("SpeedUp", root.transform, 1840, 900, 80, 80);
        widget.turnNotifier = TurnNotifier(root.transform);
        // The current-action line and its text share one object, 1100 wide at x 400, y 500.
        widget.logLine = Rect("LogLine", root.transform, 400, 500, 1100, 40).gameObject.AddComponent<VisualLogCurrentActionLineWidget>();
        widget.logLine.lineText = widget.logLine.gameObject.AddComponent<Gfx2DMesh_Text>();
        // The full log is a list control scrolling in descending order; its mask and content rects
        // repeat the log's own position and size, and the content grid lets lines vary in size.
        widget.log = Rect("Log", root.transform, 20, 300, 300, 480).gameObject.AddComponent<VisualLogFullWidget>();
        widget.log.list = widget.log.gameObject.AddComponent<Gfx2DListCtrl>();
        widget.log.list.verticalScroll = Gfx2DListCtrlCustom.ScrollMode.descending;
        widget.log.list.maskRect = Rect("Mask", widget.log.transform, 20, 300, 300, 480);
        widget.log.list.contentRect = Rect("Lines", widget.log.list.maskRect.transform, 20, 300, 300, 480);
        widget.log.list.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupGrid>().variableSize = true;
        // One 300 by 30 line is the list's template, with its text on the same object.
        VisualLogLineItem line = Rect("Line", widget.log.list.contentRect.transform, 0, 0, 300, 30).gameObject.AddComponent<VisualLogLineItem>();
        line.text = line.gameObject.AddComponent<Gfx2DMesh_Text>();
        widget.log.list.templateItem = line;
        widget.cardsPlayed = CardsPlayed(root.transform);
        Tutorial(root.transform);
        // Saved inactive: it wakes once LevelManager has put it on the screen, so the game types
        // go beside the table.
        main.gameObject.SetActive(false);
        // Saved runs before the return so every component under CardGameMain, the inactive ones
        // included, has its events in the returned object.
        return Saved(main.gameObject);
    }

    /// <summary>
    /// The banner of whose turn it is: its animation ends the turn's opening effect.
    /// </summary>
    static PlayerTurnNotifier TurnNotifier(Transform parent)
    {
        // Notifier, banner root and both banners share one 600 by 200 rect at 660,440, centred on
        // the canvas: 660 + 300 = 960 and 440 + 100 = 540.
        PlayerTurnNotifier notifier = Rect("TurnNotifier", parent, 660, 440, 600, 200).gameObject.AddComponent<PlayerTurnNotifier>();
        notifier.playerTurnRoot = Rect("Banner", notifier.transform, 660, 440, 600, 200).gameObject.AddComponent<PlayerTurnRoot>();
        notifier.playerNotifier = Rect("YourTurn", notifier.playerTurnRoot.transform, 660, 440, 600, 200).gameObject;
        notifier.enemyNotifier = Rect("EnemyTurn", notifier.playerTurnRoot.transform, 660, 440, 600, 200).gameObject;
        // Each banner gets an AnimationClipEvent calling MarkEffectEnded and starts disabled. The
        // event restarts its count on OnEnable, so with the default time of 1 second
        // MarkEffectEnded runs once, one second after a banner is shown.
        foreach (GameObject banner in new[] { notifier.playerNotifier, notifier.enemyNotifier })
        {
            UnityEventTools.AddPersistentListener(banner.AddComponent<AnimationClipEvent>().onEvent, notifier.playerTurnRoot.MarkEffectEnded);
            banner.SetActive(false);
        }
        return notifier;
    }

    /// <summary>
    /// The tutorial's messages over the table and the hints on what to touch.
    /// </summary>
    static void Tutorial(Transform parent)
    {
        TutorialWidget tutorial = Rect("Tutorial", parent, 0, 0, 1920, 1080).gameObject.AddComponent<TutorialWidget>();
        // thisWidget is the rect that Rect made on this same object.
        tutorial.thisWidget = tutorial.GetComponent<Gfx2DRect>();
        tutorial.selectionWidget = Rect("Hints", tutorial.transform, 0, 0, 1920, 1080).gameObject.AddComponent<TutorialSelectionWidget>();
        // The selection widget links back to its tutorial widget here.
        tutorial.selectionWidget.tutorialWidget = tutorial;
        // The hints a stage puts on its targets: arrows and hands, the detail boxes with their texts.
        TutorialSelectionWidget hints = tutorial.selectionWidget;
        // squareSupport is card-sized; the details support is 400 by 200, the size of a
        // TutorialDetail box.
        hints.squareSupport = Rect("Square", hints.transform, 0, 0, CardSize.x, CardSize.y);
        hints.squareDetailedObjectsSupport = Rect("Details", hints.transform, 0, 0, 400, 200);
        hints.arrowWidgetSize = new Vector2(400, 120);
        // One chained assignment gives all eight arrow and hand fields the same TutorialHint
        // prefab, a 120 by 120 sprite; only the continuous drag hint has a prefab of its own.
        hints.arrowPrefab = hints.handTap = hints.handTapFlipped = hints.handTapLeftPrefab = hints.handTapRightPrefab = hints.handTapHoldPrefab
            = hints.handDragAndDrop = hints.endTurnButtonPrefab = Resources.Load<GameObject>("Battle/TutorialHint");
        hints.handDragAndDropContinous = Resources.Load<GameObject>("Battle/TutorialHandMoving");
        // Likewise all eight detail and text fields share the TutorialDetail prefab.
        hints.highlightDetailTopRight = hints.highlightDetailTopLeft = hints.highlightDetailBottomRight = hints.highlightDetailBottomLeft
            = hints.highlightDetailBoxLeft = hints.highlightDetailBoxRight = hints.simpleTextLeftPrefab = hints.simpleTextRightPrefab = Resources.Load<GameObject>("Battle/TutorialDetail");
        // The message text sits on its own widget rect, and both start hidden with the widget.
        tutorial.messageWidget = Rect("Message", tutorial.transform, 560, 600, 800, 200);
        tutorial.message = tutorial.messageWidget.gameObject.AddComponent<Gfx2DMesh_Text>();
        tutorial.messageWidget.gameObject.SetActive(false);
        // The input receiver covers the whole canvas and starts disabled.
        tutorial.inputReceiver = Rect("Input", tutorial.transform, 0, 0, 1920, 1080).gameObject.AddComponent<TutorialInputReceiver>();
        tutorial.inputReceiver.gameObject.SetActive(false);
        tutorial.tapToContinue = Rect("TapToContinue", tutorial.transform, 760, 100, 400, 60).gameObject.AddComponent<Gfx2DMesh_Text>();
        // A tap on the text calls HideTapToContinue through Scenes.Tappable; the text starts
        // disabled.
        Scenes.Tappable(tutorial.tapToContinue, tutorial.HideTapToContinue);
        tutorial.tapToContinue.gameObject.SetActive(false);
        // mesageBottom carries an alpha animation and an Animator besides its text, and starts
        // disabled.
        tutorial.mesageBottom = Rect("MessageBottom", tutorial.transform, 560, 200, 800, 100).gameObject.AddComponent<Gfx2DMesh_Text>();
        tutorial.mesageBottom.gameObject.AddComponent<Gfx2DAnimate_Alpha>();
        tutorial.mesageBottom.gameObject.AddComponent<Animator>();
        tutorial.mesageBottom.gameObject.SetActive(false);
    }

    /// <summary>
    /// A box of a stage's detailed target: its title and text.
    /// </summary>
    static GameObject TutorialDetail()
    {
        TutorialDetailTarget detail = Rect("TutorialDetail", null, 0, 0, 400, 200).gameObject.AddComponent<TutorialDetailTarget>();
        // In the 200-high box, Title takes y 150 to 200 and Text y 0 to 150, so the two don't
        // overlap.
        detail.title = Rect("Title", detail.transform, 0, 150, 400, 50).gameObject.AddComponent<Gfx2DMesh_Text>();
        detail.text = Rect("Text", detail.transform, 0, 0, 400, 150).gameObject.AddComponent<Gfx2DMesh_Text>();
        return detail.gameObject;
    }

    /// <summary>
    /// The last cards played, newest first, each in the colour of the side that played it.
    /// </summary>
    static CardsPlayedWidget CardsPlayed(Transform parent)
    {
        // The column is 100 wide and 700 high at x 1900, y 300.
        CardsPlayedWidget widget = Rect("CardsPlayed", parent, 1900, 300, 100, 700).gameObject.AddComponent<CardsPlayedWidget>();
        widget.cardsPlayedList = widget.gameObject.AddComponent<Gfx2DListCtrlLite>();
        // The slot is the list's template: its item knows the widget, holds a card, and has a
        // 10-wide Owner sprite for the colour of the side.
        Gfx2DRect slot = Rect("Played", widget.transform, 0, 0, 100, 100);
        CardsPlayedItem item = slot.gameObject.AddComponent<CardsPlayedItem>();
        item.parentWidget = widget;
        item.cardHolder = Rect("Holder", slot.transform, 0, 0, 100, 100);
        // The card inside the slot is a plain, disabled card template; the slot itself is disabled
        // once its parts are set.
        item.templateCard = Card<CardListItem>(slot.transform, "Card", false);
        item.templateCard.gameObject.SetActive(false);
        item.colorOwner = Rect("Owner", slot.transform, 0, 0, 10, 100).gameObject.AddComponent<Gfx2DMesh_Sprite>();
        slot.gameObject.SetActive(false);
        widget.cardsPlayedList.templateItem = item;
        return widget;
    }

    static CardDetailsWidget Details(Transform parent, string name)
    {
        CardDetailsWidget details = Rect(name, parent, 0, 0, 1920, 1080).gameObject.AddComponent<CardDetailsWidget>();
        // The big card is 276 by 400, twice CardSize, inside a full-screen widget.
        Gfx2DRect card = Rect("Card", details.transform, 0, 0, CardSize.x * 2, CardSize.y * 2);
        details.card = card.gameObject.AddComponent<CardFullItem>();
        // The big card gets a tap through Scenes.Tappable with no handler given here, then its own
        // CardViewSelector with a double-size CardView, and starts disabled.
        Scenes.Tappable(card);
        details.card.cardViewSelector = card.gameObject.AddComponent<CardViewSelector>();
        details.card.cardViewSelector.localView = Rect("View", card.transform, 0, 0, CardSize.x * 2, CardSize.y * 2).gameObject.AddComponent<CardView>();
        card.gameObject.SetActive(false);
        return details;
    }

    // ---- a game type with its two sides ----
    static GameObject GameType<TGame, TPlayer, TBot>(SideType playerType, SideType botType)
        where TGame : GameTypeLogic where TPlayer : SideLogic where TBot : SideLogic
    {
        // The root is named after the game type's class, such as GameTypeVSBotLogic, and is the
        // object Register's factory returns.
        Gfx2DRect root = Rect(typeof(TGame).Name, null, 0, 0, 1920, 1080);
        TGame game = root.gameObject.AddComponent<TGame>();
        // The game's machine and each side's machines are loaded through Machine, each wrapped in
        // its own StateMachineInstance.
        game.stateMachineInstanceGame = new StateMachineInstance { stateMachine = Machine("Battle/GameStateMachine") };
        // player1 is always the lower side and player2 the upper one, whatever their classes.
        game.player1 = Side<TPlayer>(root.transform, "Player", playerType, true);
        game.player2 = Side<TBot>(root.transform, "Opponent", botType, false);
        // IsAssignableFrom also holds for classes derived from BotVSBLogic, so any such opponent
        // gets the behaviour-tree card player and the mulligan decision.
        if (typeof(BotVSBLogic).IsAssignableFrom(typeof(TBot)))
        {
            game.player2.gameObject.AddComponent<BotDecisionPlayCard>().root = EngineHost.LoadAsset<BTAI.BehaviourNode>("Battle/BotPlayCard");
            game.player2.gameObject.AddComponent<BotDecisionMulligan>();
        }
        // Saved covers the game object and both sides' objects under the root.
        return Saved(root.gameObject);
    }

    static StateMachine Machine(string path)
    {
        // Every call loads by path; the callers wrap each result in a new StateMachineInstance.
        return EngineHost.LoadAsset<StateMachine>(path);
    }

    /// <summary>
    /// A side and its half of the table: the lower half is the player's (hand face up, mulligan).
    /// </summary>
    static T Side<T>(Transform parent, string name, SideType type, bool lower) where T : SideLogic
    {
        // The side is a bare GameObject with no Gfx2DRect, joined to the root with
        // worldPositionStays false.
        T side = new GameObject(name).AddComponent<T>();
        side.transform.SetParent(parent, false);
        // m_Type is private, so Set writes it by reflection, searching the side's class and then
        // its base classes.
        Set(side, "m_Type", type);
        side.stateMachineInstance = new StateMachineInstance { stateMachine = Machine("Battle/SideStateMachine") };
        // The card machine is a CardMachineLogic holding its own instance of the card state
        // machine.
        side.cardMachineLogic = new CardMachineLogic { stateMachineInstance = new StateMachineInstance { stateMachine = Machine("Battle/CardStateMachine") } };
        // Log lines of the lower side are green and those of the upper side red.
        side.logLineColor = lower ? Color.green : Color.red;

        // rows from the table's edge: hand, heroes and board, deck and discard
        float hand = lower ? 0 : 880, board = lower ? 250 : 630, hero = lower ? 240 : 590;
        // The side widget is a full-screen rect under the game root, not under the side, and the
        // side reaches it only through the private sideWidget field that Set writes.
        SideWidget widget = Rect(name + "Side", parent, 0, 0, 1920, 1080).gameObject.AddComponent<SideWidget>();
        Set(side, "sideWidget", widget);
        widget.lowerTable = lower;

        // Worked rows: the lower side's hand spans y 0 to 200, its board 250 to 450 and heroes 240
        // to 490; the upper side's hand spans 880 to 1080, board 630 to 830 and heroes 590 to 840.
        Gfx2DRect handRect = Row(widget.transform, "Hand", 400, hand, 1100);
        widget.hand = handRect.gameObject.AddComponent<CardHandListCtrl>();
        widget.hand.contentRect = handRect;
        // The hand's template is a disabled card without attack; cards drop onto Table, which
        // spans y 200 to 880, the band between the two hand rows.
        widget.hand.templateItem = Card<CardListItem>(handRect.transform, "HandCard", false);
        widget.hand.templateItem.gameObject.SetActive(false);
        widget.hand.dropTarget = Rect("Table", widget.transform, 0, 200, 1920, 680);
        // Board cards are the only ones built with attacks, so they get the board view and a
        // CardAbility; the encounters row is 300 wide at x 1550, past the board's end at 1500.
        widget.ingame = List(widget.transform, "Board", 400, board, 1100, Card<CardListItem>(null, "BoardCard", true));
        widget.ingameEnc = List(widget.transform, "Encounters", 1550, board, 300, Card<CardListItem>(null, "EncounterCard", false));
        // Heroes sit at x 100 to 300, left of the board; List raises this row to the hero's 250
        // height.
        widget.characters = List(widget.transform, "Heroes", 100, hero, HeroSize.x, Hero());
        // Deck at x 1720 and discard at x 1560 share the hand's row; only the deck gets a sprite.
        widget.deck = Rect("Deck", widget.transform, 1720, hand, CardSize.x, CardSize.y);
        widget.deck.gameObject.AddComponent<Gfx2DMesh_Sprite>();
        widget.discard = Rect("Discard", widget.transform, 1560, hand, CardSize.x, CardSize.y);
        widget.transferHolder = Rect("Played", widget.transform, 0, 0, 1920, 1080);
        // Mana shares the hand's row at x 100, where the hero column starts.
        widget.mana = Rect("Mana", widget.transform, 100, hand, 200, 60);
        // Only the lower side gets the redraw screen; the upper side gets an empty full-screen
        // rect, so mulligan holds a rect on both sides.
        widget.mulligan = lower ? Mulligan(widget.transform) : Rect("Mulligan", widget.transform, 0, 0, 1920, 1080);
        return side;
    }

    static Gfx2DRect Row(Transform parent, string name, float x, float y, float width)
    {
        // A row is one card high and lays its children out horizontally.
        Gfx2DRect row = Rect(name, parent, x, y, width, CardSize.y);
        row.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
        return row;
    }

    static Gfx2DListCtrlLite List(Transform parent, string name, float x, float y, float width, Gfx2DListItem template)
    {
        Gfx2DRect row = Row(parent, name, x, y, width);
        // The row takes the template's height instead, e.g. 250 for heroes against 200 for cards.
        row.height = template.Rect2D.height;
        Gfx2DListCtrlLite list = row.gameObject.AddComponent<Gfx2DListCtrlLite>();
        // Templates come with no parent; the list moves its template into the row and disables it
        // there.
        template.transform.SetParent(row.transform, false);
        template.gameObject.SetActive(false);
        list.templateItem = template;
        return list;
    }

    /// <summary>
    /// A card of a list: its view, its selection and, on the board, the drag of its attack.
    /// </summary>
    static T Card<T>(Transform parent, string name, bool attacks) where T : CardListItem
    {
        Gfx2DRect rect = Rect(name, parent, 0, 0, CardSize.x, CardSize.y);
        // Every card, whatever T, is a card-sized rect with a Content child rect.
        Rect("Content", rect.transform, 0, 0, CardSize.x, CardSize.y);
        T item = rect.gameObject.AddComponent<T>();
        // With attacks the selector gets the board view; otherwise a plain card-sized CardView.
        rect.gameObject.AddComponent<CardViewSelector>().localView = attacks ? IngameView(rect.transform) : Rect("View", rect.transform, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<CardView>();
        Tappable(rect.gameObject);
        // Only attacking cards get a CardAbility on the card itself.
        if (attacks)
        {
            rect.gameObject.AddComponent<CardAbility>();
        }
        return item;
    }

    /// <summary>
    /// The view of a card on the board: its attack and health, the effects of a change, its stun
    /// and the icons of its special effects (armor, lethal, drain, retreat, start and end of turn).
    /// </summary>
    static CardViewIngame IngameView(Transform parent)
    {
        CardViewIngame view = Rect("View", parent, 0, 0, CardSize.x, CardSize.y).gameObject.AddComponent<CardViewIngame>();
        // Attack sits at x 0 and Health at x 98, CardSize.x - 40, each 40 by 40 with an icon and a
        // value text.
        view.allyFearSupport = Rect("Attack", view.transform, 0, 0, 40, 40);
        view.allyFearIcon = view.allyFearSupport.gameObject.AddComponent<Gfx2DMesh_Sprite>();
        view.allyFearCost = Rect("Value", view.allyFearSupport.transform, 0, 0, 40, 40).gameObject.AddComponent<Gfx2DMesh_Text>();
        view.allyMoralSupport = Rect("Health", view.transform, CardSize.x - 40, 0, 40, 40);
        view.allyMoralIcon = view.allyMoralSupport.gameObject.AddComponent<Gfx2DMesh_Sprite>();
        view.allyMoralCost = Rect("Value", view.allyMoralSupport.transform, CardSize.x - 40, 0, 40, 40).gameObject.AddComponent<Gfx2DMesh_Text>();
        // The four effect prefabs are loaded by the names Register gave them.
        view.takeDamageEffectPrefab = Resources.Load<GameObject>("Battle/DamageFX");
        view.healEffectPrefab = Resources.Load<GameObject>("Battle/HealFX");
        view.attribOverlayEffectPrefab = Resources.Load<GameObject>("Battle/AttributeFX");
        view.stunnedEffectPrefab = Resources.Load<GameObject>("Battle/StunnedFX");
        // The effects row is placed at y 160, CardSize.y - 40, and cut to 40 high, one icon tall.
        Gfx2DRect effects = Row(view.transform, "Effects", 0, CardSize.y - 40, CardSize.x);
        effects.height = 40;
        view.specialEffectsView = effects.gameObject.AddComponent<CardIngameSpecialEffectView>();
        view.specialEffectsView.effects_list = effects.gameObject.AddComponent<Gfx2DListCtrlLite>();
        // One disabled 40 by 40 icon is the effects list's template.
        Gfx2DRect icon = Rect("Effect", effects.transform, 0, 0, 40, 40);
        icon.gameObject.AddComponent<Gfx2DMesh_Sprite>();
        view.specialEffectsView.effects_list.templateItem = icon.gameObject.AddComponent<CardIngameSpecialEffectListItem>();
        icon.gameObject.SetActive(false);
        // One EffectDefinition is added per EffectType value, in the order Enum.GetValues returns
        // them, with only its type set; a value added to the enum gets its entry with no change
        // here.
        foreach (CardIngameSpecialEffectView.EffectType type in Enum.GetValues(typeof(CardIngameSpecialEffectView.EffectType)))
        {
            view.specialEffectsView.effects.Add(new CardIngameSpecialEffectView.EffectDefinition { type = type });
        }
        return view;
    }

    /// <summary>
    /// A tap on a card chooses it when it is offered as a target.
    /// </summary>
    static void Tappable(GameObject card)
    {
        // The card gets a UISelectable, and its OnSelect becomes the handler passed to
        // Scenes.Tappable.
        Scenes.Tappable(card.transform, card.AddComponent<UISelectable>().OnSelect);
    }

    /// <summary>
    /// A hero: it attacks, its ability button sits on it, and its picture fades when it is defeated.
    /// </summary>
    static CharacterListItem Hero()
    {
        // The hero is built with no parent; List moves it into the heroes row.
        Gfx2DRect rect = Rect("Hero", null, 0, 0, HeroSize.x, HeroSize.y);
        CharacterListItem item = rect.gameObject.AddComponent<CharacterListItem>();
        CardViewCharacter view = Rect("View", rect.transform, 0, 0, HeroSize.x, HeroSize.y).gameObject.AddComponent<CardViewCharacter>();
        view.cardImage = Rect("Picture", view.transform, 0, 0, HeroSize.x, HeroSize.y).gameObject.AddComponent<Gfx2DMesh_Sprite>();
        // The fade sits on the picture only, not on the hero's root or view.
        view.cardImage.gameObject.AddComponent<FadeInAndOutAnim>();
        rect.gameObject.AddComponent<CardViewSelector>().localView = view;
        Tappable(rect.gameObject);
        // The hero has two CardAbility components: one on itself and one on a 60 by 60 Ability
        // child at x 140 to 200 (HeroSize.x - 60 = 140), which item.cardAbility points to.
        rect.gameObject.AddComponent<CardAbility>();
        item.cardAbility = Rect("Ability", rect.transform, HeroSize.x - 60, 0, 60, 60).gameObject.AddComponent<CardAbility>();
        return item;
    }

    /// <summary>
    /// The player's redraw screen. Its background animation ends with the bonus card's entry
    /// (DisableAnimator), as the move of the cards into the hand starts it.
    /// </summary>
    static Gfx2DRect Mulligan(Transform parent)
    {
        Gfx2DRect rect = Rect("Mulligan", parent, 0, 0, 1920, 1080);
        MulliganWidget mulligan = rect.gameObject.AddComponent<MulliganWidget>();
        // The dealt cards travel to a 1520 by 300 area at 200,400.
        mulligan.transportTargetRect = Rect("Cards", rect.transform, 200, 400, 1520, 300);
        mulligan.cardSizeRect = Rect("CardSize", rect.transform, 0, 0, CardSize.x, CardSize.y);
        mulligan.cardsSlotsRect = new List<Gfx2DRect>();
        // Five slots at x 300, 500, 700, 900 and 1100, y 450; the last ends at 1238.
        for (int i = 0; i < 5; i++)
        {
            mulligan.cardsSlotsRect.Add(Rect("Slot" + i, rect.transform, 300 + i * 200, 450, CardSize.x, CardSize.y));
        }
        // The card template is a MulliganCard linked back to its widget, and disabled.
        mulligan.templateItem = Card<MulliganCard>(rect.transform, "MulliganCard", false);
        mulligan.templateItem.parentWidget = mulligan;
        mulligan.templateItem.gameObject.SetActive(false);
        // Both draw prefabs are the same DrawCardTransport.
        mulligan.mulliganDrawCardPrefab = mulligan.drawCardTransportPrefab = Resources.Load<GameObject>("Battle/DrawCardTransport");
        // The coin holder is centred: 860 + 100 = 960 and 440 + 100 = 540.
        mulligan.coinAnimHolder = Rect("Coin", rect.transform, 860, 440, 200, 200);
        mulligan.coinFXPrefab = Resources.Load<GameObject>("Battle/CoinHeads");
        mulligan.coinReverseFXPrefab = Resources.Load<GameObject>("Battle/CoinTails");
        mulligan.txtCoinAnim = Faded(Rect("CoinText", rect.transform, 760, 660, 400, 60)).gameObject.AddComponent<Gfx2DMesh_Text>();
        mulligan.mulliganCardsHolder = Rect("Holder", rect.transform, 0, 0, 1920, 1080);
        mulligan.buttonContinue = Button(rect.transform, "Continue", mulligan.OnMulliganRedraw).Rect2D;
        // Saved gives onMoveCardsInHand and onDrawCardsFinished their events if they are null, so
        // it has to run before the two listeners below; the game type's own Saved later leaves
        // them alone, as they are no longer null.
        Saved(rect.gameObject);
        UnityEventTools.AddPersistentListener(mulligan.onMoveCardsInHand, mulligan.DisableAnimator);
        // The dealt cards show the confirm button.
        UnityEventTools.AddBoolPersistentListener(mulligan.onDrawCardsFinished, mulligan.SetBtnConfirmActive, true);
        // The redraw screen starts disabled.
        rect.gameObject.SetActive(false);
        return rect;
    }

    static GameObject Transport()
    {
        Gfx2DRect rect = Rect("DrawCardTransport", null, 0, 0, CardSize.x, CardSize.y);
        DrawCardTransport transport = rect.gameObject.AddComponent<DrawCardTransport>();
        // Face and Back are children of one card-sized Square; End is a separate card-sized rect
        // beside them.
        transport.square = Rect("Square", rect.transform, 0, 0, CardSize.x, CardSize.y);
        transport.card = Rect("Face", transport.square.transform, 0, 0, CardSize.x, CardSize.y);
        transport.reverseCard = Rect("Back", transport.square.transform, 0, 0, CardSize.x, CardSize.y);
        transport.end = Rect("End", rect.transform, 0, 0, CardSize.x, CardSize.y);
        return rect.gameObject;
    }

    static Gfx2DRect Faded(Gfx2DRect rect)
    {
        // It returns the same rect, so a call can wrap Rect inline.
        rect.gameObject.AddComponent<FadeInAndOutAnim>();
        return rect;
    }

    // ---- helpers ----
    /// <summary>
    /// The editor saves every event of a prefab, listened to or not.
    /// </summary>
    static GameObject Saved(GameObject root)
    {
        // Passing true includes inactive objects, which matters since the templates and the saved
        // roots are disabled.
        foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // Each class between the component's own and MonoBehaviour is read with DeclaredOnly,
            // so an inherited field is seen once, at the class that declares it; MonoBehaviour's
            // own fields are not checked.
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Only null fields of a UnityEventBase type are filled, so events already
                    // holding listeners keep them; Activator needs a public parameterless
                    // constructor on the field's type.
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    {
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
                }
            }
        }
        return root;
    }

    /// <summary>
    /// The battle's own content for a window id (a plain one the scene listed gives way).
    /// </summary>
    static void Window(List<WindowManager.WindowDef> windows, string id, Gfx2DWindowContent content)
    {
        // Any earlier entry with this id, the scene's or one from an earlier call, is dropped
        // first, so the id appears once.
        windows.RemoveAll(w => w.id == id);
        windows.Add(new WindowManager.WindowDef { id = id, content = content });
    }

    static Gfx2DWindowButton Button(Transform parent, string name, UnityAction onClick)
    {
        // Every button is a 160 by 80 rect at 0,0; a caller that needs another place or size sets
        // it on the returned button's rect.
        Gfx2DWindowButton button = Rect(name, parent, 0, 0, 160, 80).gameObject.AddComponent<Gfx2DWindowButton>();
        // The listener is added as a persistent one through UnityEditor's UnityEventTools.
        UnityEventTools.AddPersistentListener(button.onClick, onClick);
        return button;
    }

    static Gfx2DRect Rect(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the scene root; a given parent is joined with
        // worldPositionStays false.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        Gfx2DRect rect = go.AddComponent<Gfx2DRect>();
        // Position and size go on the Gfx2DRect in canvas units, not on the Transform.
        rect.position = new Vector2(x, y);
        rect.size = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// A private serialized field, as the inspector sets it.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        Type t = target.GetType();
        // The search climbs from the object's class through BaseType until GetField finds a
        // private instance field of that name, so the field has to be declared somewhere in the
        // chain.
        while (t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) == null)
        {
            t = t.BaseType;
        }
        // GetField runs again on the class where the field was found, and SetValue writes the
        // value with no conversion.
        t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}

/// <summary>
/// Stands in for an animation clip's event: the Animator of an object calls the clip's event
/// function when the clip, started as the object shows, reaches the event's time.
/// </summary>
public class AnimationClipEvent : MonoBehaviour
{
    /// <summary>
    /// Seconds after enable, or after afterBool turns true, before onEvent fires. At a time of 0 or
    /// less, elapsed &lt; time fails from the start, so it never fires.
    /// </summary>
    public float time = 1.0f;
    public UnityEvent onEvent = new UnityEvent();
    /// <summary>
    /// For a clip of a later state: the Animator's bool that leads to it; its time runs once the bool is set.
    /// </summary>
    public string afterBool;

    /// <summary>
    /// Reset to 0 by OnEnable, so each showing of the object times the clip anew.
    /// </summary>
    float elapsed;

    void OnEnable()
    {
        elapsed = 0f;
    }

    void Update()
    {
        // GetComponent<Animator> is reached only when afterBool is set; while the bool is false
        // elapsed doesn't grow, so time counts from when it turns true.
        if (!string.IsNullOrEmpty(afterBool) && !GetComponent<Animator>().GetBool(afterBool))
        {
            return;
        }
        // Once elapsed reaches time the first test fails, so onEvent fires once per enable; e.g.
        // time 1 with frames of 0.4s: elapsed goes 0.4, 0.8, 1.2, and it fires at 1.2.
        if (elapsed < time && (elapsed += Time.deltaTime) >= time)
        {
            onEvent.Invoke();
        }
    }
}
