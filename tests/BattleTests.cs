/*
 * Drives whole battles through the running game and checks rules, windows and the server's
 * results. Boot starts the server once per process, launches to the first window and hooks the
 * log, so that errors and exceptions fill this test's errors list, which every test checks with
 * NoErrors. StartSagaBattle boots first when no WindowManager exists, builds a saga holding one
 * battle and waits until that battle runs. The input helpers (PlayFromHand, Attack, EndTurn) act
 * through widgets, and PlayersMove waits between inputs until the player may act again. InHand,
 * Ally, Ability and ModAtt build cards and actions at run time to set up each case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles as the program runs them: the host's scenes up to the first menu (a player the server
/// stand-in registers), a battle started the way the menus start it, the player moving through
/// the hand's and the cards' input, the bot through its own moves.
/// </summary>
[Collection("engine")]
public class BattleTests : GameTest
{
    /// <summary>
    /// Static, so the server is started once for all tests in the process and later Boot calls
    /// reuse its URL; the data file's name carries a new Guid, so runs do not share it.
    /// </summary>
    static string s_url;
    /// <summary>
    /// A fresh list for each test, since xUnit makes a new instance of the class per test; it is
    /// filled by the log handler that Boot adds.
    /// </summary>
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// Read anew on each use, so these follow CardGameLogic.Instance into whichever battle runs;
    /// Bot is Player2 even in the hot-seat battle, where a person plays it.
    /// </summary>
    static PlayerLogic Player { get { return (PlayerLogic)CardGameLogic.Instance.Player1; } }
    static PlayerLogic Bot { get { return (PlayerLogic)CardGameLogic.Instance.Player2; } }
    static CardGameWidget Table { get { return CardGameLogic.Instance.widget; } }

    void Boot() {
        if (s_url == null) {
            s_url = StartServer(ServerData, Path.Combine(Path.GetTempPath(), "battle-server-" + Guid.NewGuid().ToString("N") + ".json"));
        }
        // Only errors and exceptions are kept, each with its stack; warnings and plain logs pass.
        // Each Boot call subscribes one more handler.
        Application.logMessageReceived += (text, stack, type) => {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + "\n" + stack);
        };
        LaunchToFirstWindow(s_url);
        // Cleared after the launch, so anything logged on the way to the first window does not
        // fail NoErrors.
        errors.Clear();
    }

    /// <summary>
    /// A battle of the server's static decks, started as the saga's confirm window starts it (a
    /// tutorial battle as the tutorial flow does), the scenarios holding only it.
    /// </summary>
    void StartSagaBattle(ScenarioBattleChooseFirstType first = ScenarioBattleChooseFirstType.PLAYER_IS_FIRST, bool mulligan = true, CardGameType type = CardGameType.VSBOT) {
        // Boots only when no WindowManager exists yet; otherwise the battle starts from whatever
        // screen the game is on.
        if (WindowManager.Instance == null) Boot();
        // A false mulligan turns the mulligan phase off, so the tests that pass it go straight to
        // the first turn.
        LevelManager.Instance.cardGameAsset.debugDisableMulligan = !mulligan;
        // The same shuffles and choices whatever ran before.
        UnityEngine.Random.InitState(6);
        Scenario saga = new Scenario { id = 2, type = Scenario.Type.ADVENTURE };
        ScenarioBattle battle = new ScenarioBattle { id = 11, scenario = saga, state = ScenarioState.UNLOCKED, chooseFirstType = first };
        // The player gets static deck 1 and the enemy static deck 2; the battle starts unlocked so
        // it may be played.
        battle.playerDeck = CardMetaManager.Instance.FindPlayableDeckByStaticId(1);
        battle.enemyDeck = CardMetaManager.Instance.FindPlayableDeckByStaticId(2);
        saga.battles.Add(battle);
        // Clearing first leaves this saga as the only scenario the managers can look up.
        ScenarioManager.Instance.scenarioManagerAsset.Scenarios.Clear();
        ScenarioManager.Instance.scenarioManagerAsset.Scenarios.Add(saga);
        ScenarioManager.Instance.SelectedBattle = battle;
        LevelManager.Instance.GameType = type;
        LevelManager.Instance.PlayerHumanDeck = battle.playerDeck;
        LevelManager.Instance.Player2HumanDeck = battle.enemyDeck;
        // A tutorial battle is marked as saga type TUTORIAL with battle id 1 and entered through
        // the tutorial flow; any other type waits for the start-battle request's callback, which
        // closes the menus and enters the game.
        if (type == CardGameType.TUTORIAL) {
            saga.type = Scenario.Type.TUTORIAL;
            battle.id = 1;
            UICamera.Instance.EnterTutorialFlow();
        } else {
            LevelManager.MakeRequestStartBattle(() => {
                WindowManager.Instance.CloseAllWindows();
                LevelManager.Instance.EnterGame();
            });
        }
        // Fails the test unless the battle is running within RunUntil's limit of 300.
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 300));
    }

    void NoErrors() {
        // Only the first three errors go into the failure message.
        Assert.True(errors.Count == 0, string.Join("\n", errors.Take(3)));
    }

    // ---- the player's input ----

    /// <summary>
    /// The player's card dragged from the hand onto the table.
    /// </summary>
    static void PlayFromHand(CardInstance card) {
        CardHandListCtrl hand = Player.Widget.Hand;
        // The hand widget's items are taken to be in the order of hand.Items, so the card's index
        // there picks its widget; the drag ends at the point (960, 540).
        Touch(hand, Center(hand.itemList[Player.hand.Items.IndexOf(card)]), new Vector2(960, 540));
    }

    /// <summary>
    /// An ally dragged onto the enemy's hero.
    /// </summary>
    static void Attack(CardInstance ally) {
        Component allyItem = ally.sideLogic.FindCardWidget(ally);
        // The touch starts on the ally's CardAbility and ends on the centre of the other side's
        // first character item, its hero; because the other side is found from the ally's own
        // side, this works for either seat.
        Touch(allyItem.GetComponent<CardAbility>(), Center(allyItem), Center(CardGameLogic.Instance.GetOtherPlayer(ally.sideLogic).characters.ItemList[0]));
    }

    static void EndTurn() {
        Tap(Table.endTurnButton);
    }

    /// <summary>
    /// Waits for the player's move: its turn, its input state, nothing under way, or a target to
    /// choose.
    /// </summary>
    static bool PlayersMove() {
        // True as soon as any of these holds: the battle is over, the player must pick a target,
        // or it is the player's turn with the player idle in the SidePlayCardInput state, no card
        // under way, no end of turn pending and no queued action. It is false only when the limit
        // of 3000 runs out, and callers assert against that.
        return EngineHost.RunUntil(() => CardGameLogic.Instance.IsBattleFinished() || Player.m_bInManualSelection || (Player.IsCurrent() && Player.IsIdle()
            && Player.stateMachineInstance.m_currentState != null && Player.stateMachineInstance.m_currentState.state.stateName == "SidePlayCardInput"
            && Player.CurrentCard == null && !Player.m_bShouldEndTurn && !Player.PlayerActionEventQueue.HasQueueValidElements()), 3000);
    }

    /// <summary>
    /// The player plays what it can (a card's target chosen: the enemy hero), attacks the enemy
    /// hero with every ready ally and ends its turn, until the battle ends.
    /// </summary>
    static void PlayToTheEnd() {
        // At most 400 moves; the loop also stops when PlayersMove times out or the battle is over.
        // Each pass gives one input, in this order: a pending target gets the bot's hero, else the
        // first valid hand card is played, else the first ally able to attack attacks, else the
        // turn ends.
        for (int moves = 0; moves < 400 && PlayersMove() && !CardGameLogic.Instance.IsBattleFinished(); moves++) {
            CardInstance card = Player.hand.ValidItems.FirstOrDefault();
            CardInstance ally = Player.ingame.ValidAttackItems.FirstOrDefault();
            if (Player.m_bInManualSelection) Tap(Bot.FindCardWidget(Bot.characters[0]));
            else if (card != null) PlayFromHand(card);
            else if (ally != null) Attack(ally);
            else EndTurn();
            // One more step of the host after the input, before PlayersMove looks at the state
            // again.
            EngineHost.Step();
        }
    }

    /// <summary>
    /// Once the mulligan's cards are dealt the player marks the first and confirms the redraw.
    /// </summary>
    static CardInstance Mulligan() {
        MulliganWidget mulligan = Player.Widget.mulligan.GetComponent<MulliganWidget>();
        // Waits up to 600 until the offered cards are shown and each of them can be selected.
        Assert.True(EngineHost.RunUntil(() => mulligan.mulliganCardItemsList != null && mulligan.mulliganCardItemsList.Count > 0
            && mulligan.mulliganCardItemsList.TrueForAll(i => i.mulliganCard.isSelectable), 600));
        // Player.mulligan[0] is taken as the card of the first item, the one tapped next; the
        // caller checks that it leaves the hand.
        CardInstance marked = Player.mulligan[0];
        Tap(mulligan.mulliganCardItemsList[0].mulliganCard);
        Tap(mulligan.buttonContinue);
        // The mulligan is over once m_ShowMulligan turns false.
        Assert.True(EngineHost.RunUntil(() => !Player.m_ShowMulligan.Value, 600));
        return marked;
    }

    /// <summary>
    /// A card of the player's hand, made for the test: its actions are a card ability of the
    /// game's ability table.
    /// </summary>
    static CardInstance InHand<T>(string name, int cost, params CardAction[] actions) where T : CardAsset {
        // The asset is made at run time, and its instance goes straight into the hand, with no
        // draw and no deck.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.displayName = name;
        asset.cost = cost;
        Ability(asset, actions);
        CardInstance card = asset.CreateInstance(Player, -1);
        Player.hand.Add(card);
        return card;
    }

    static void Ability(CardAsset card, params CardAction[] actions) {
        // With no actions the card gets no ability. Otherwise the id is 10000 plus the table's
        // size before adding: with 40 entities it is 10040, and the next such card's is 10041. The
        // entity stays in the shared table afterwards.
        if (actions.Length > 0) {
            CardAbilityEntity ability = ScriptableObject.CreateInstance<CardAbilityEntity>();
            List<CardAbilityEntity> entities = CardAbilityManager.Instance.cardAbilityManagerAsset.entities;
            ability.cardAbilityId = card.cardAbilityID = 10000 + entities.Count;
            ability.actions.AddRange(actions);
            entities.Add(ability);
        }
    }

    static CardActionModAtt ModAtt(SideType side, CardTarget target, ChooseType choose, int value, TimeScope scope = TimeScope.END_GAME) {
        // The change is always to HEALTH and runs at once; the sign comes from value and the
        // amount from its size, so -3 gives NEGATIVE and 3. It lasts to the end of the game unless
        // scope says otherwise.
        CardActionModAtt action = ScriptableObject.CreateInstance<CardActionModAtt>();
        action.actionPoint = ActionPoint.INSTANT;
        action.targetSide = side;
        action.target = target;
        action.chooseType = choose;
        action.targetAttribute = AttType.HEALTH;
        action.modSign = value < 0 ? AttSign.NEGATIVE : AttSign.POSITIVE;
        action.value = Math.Abs(value);
        action.timeScope = scope;
        return action;
    }

    static CardInstance Ally(PlayerLogic side, string name) {
        // A shipped card found by name and put straight into play through EnterIngame, so no mana
        // is spent and none of the turn's plays is used.
        CardInstance ally = CardManager.Instance.FindAvailableCardByName(name).CreateInstance(side, -1);
        side.EnterIngame(ally);
        return ally;
    }

    static int Health(EntityInstance entity) {
        return entity.FindAttribute(AttType.HEALTH).Value;
    }

    static int Mana(PlayerLogic side) {
        return side.m_SideInst.FindAttribute(AttType.MANA).Value;
    }

    // ---- the battle ----

    [Fact]
    public void ABattleAgainstTheBotRunsFromTheMenusStartToTheWinScreenAndTheServersRewards() {
        StartSagaBattle();
        Mulligan();
        // The XP and the amount of currency entity 5 before the battle, to measure the rewards
        // against.
        int xp = User.Instance.XP, gold = User.Instance.GetInventory.currency_inventory.GetEntityAmount(5);

        PlayToTheEnd();
        // A false RequestInProgress means the result request has finished, so the rewards checked
        // below have arrived.
        Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() == "winMenu" && !LevelManager.Instance.RequestInProgress, 600));
        Assert.Equal(SideType.PLAYER_VSB, CardGameLogic.Instance.GameTypeObject.GetWinner());
        Assert.Contains(CardGameLogic.Instance.cardsPlayed, c => c.sideLogic == Bot);
        // The server's rewards for this win: 60 XP and 100 of currency entity 5.
        Assert.Equal(xp + 60, User.Instance.XP);
        Assert.Equal(gold + 100, User.Instance.GetInventory.currency_inventory.GetEntityAmount(5));
        Assert.Equal(ScenarioState.WON, ScenarioManager.Instance.SelectedBattle.state);
        // Ok leaves the battle for the saga menu.
        Tap(GameObject.Find("winMenu").transform.Find("Ok"));
        // The battle's main object is gone straight after the tap; the logic and the window go in
        // the steps that follow.
        Assert.Null(LevelManager.Instance.cardGameMainObject);
        Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() != "winMenu" && CardGameLogic.Instance == null, 100));
        NoErrors();
    }

    [Fact]
    public void TheMulliganRedrawsTheMarkedCardAndTheSecondPlayerGetsAnExtraCardAndTheBonusCard() {
        StartSagaBattle(ScenarioBattleChooseFirstType.PLAYER_IS_SECOND);
        MulliganWidget widget = Player.Widget.mulligan.GetComponent<MulliganWidget>();
        // Going second, the player is offered 4 cards while the bot holds 3.
        Assert.True(EngineHost.RunUntil(() => Player.mulligan.Count == 4, 600));
        List<CardInstance> offered = new List<CardInstance>(Player.mulligan);
        Assert.Equal(3, Bot.hand.Count);

        CardInstance marked = Mulligan();
        List<CardInstance> hand = Player.hand.Items;
        // 4 offered, less the marked one, plus its replacement and the bonus card, makes 5.
        Assert.Equal(5, hand.Count);
        Assert.DoesNotContain(marked, hand);
        // The three unmarked offers stay in the hand.
        Assert.True(offered.Skip(1).All(hand.Contains));
        Assert.Contains(hand, c => c.asset == CardManager.Instance.cardManagerAsset.MulliganBonusCards[0]);
        // The marked card goes back into the deck.
        Assert.Contains(marked, ((CardDeckSimple)Player.deck.Deck).cards);
        Assert.False(widget.gameObject.activeSelf);

        // The bot starts; the player's turn follows, and its coin gives one more mana this turn.
        Assert.True(PlayersMove());
        CardInstance coin = Player.hand.Items.First(c => c.asset.displayName == "Coin");
        // Mana is read once the player's turn has begun, so the coin's extra point shows on top of
        // it.
        int mana = Mana(Player);
        PlayFromHand(coin);
        Assert.True(PlayersMove());
        Assert.Equal(mana + 1, Mana(Player));
        NoErrors();
    }

    [Fact]
    public void PauseStopsTheBattleTogglesTheSoundResumesKeepsPlayingOnRestartOnlineAndQuitAbandons() {
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        Tap(Table.pauseButton);
        // OpenWindow names each window's object by its id, so GameObject.Find finds the pause
        // window by that name.
        PauseWndContent pause = GameObject.Find("pauseMenu").GetComponent<PauseWndContent>();
        // An open pause menu holds the battle.
        Assert.False(CardGameLogic.Instance.IsGameRunning());
        bool music = AudioManager.musicIsOn, sfx = AudioManager.sfxIsOn;
        Tap(pause.menuMusic);
        Tap(pause.menuSFX);
        // Each tap flips its own setting, so both read the opposite of their values before.
        Assert.Equal(new[] { !music, !sfx }, new[] { AudioManager.musicIsOn, AudioManager.sfxIsOn });
        Tap(pause.transform.Find("Resume"));
        // Resume closes the only window, so no id is left on the window stack.
        Assert.Null(WindowManager.Instance.GetCurrentWindowId());
        Assert.True(CardGameLogic.Instance.IsGameRunning());

        // Restart is an offline feature: online the press does nothing.
        Tap(Table.pauseButton);
        pause = GameObject.Find("pauseMenu").GetComponent<PauseWndContent>();
        Tap(pause.transform.Find("Restart"));
        Assert.Equal("pauseMenu", WindowManager.Instance.GetCurrentWindowId());

        // Errors are checked before quitting, so anything the quit logs is not counted.
        NoErrors();

        Tap(pause.quitButton);
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance == null, 300));
        // Quitting from the pause menu is recorded as an abandon.
        Assert.Equal(LevelManager.ExitGameState.Abandon, ScenarioManager.Instance.lastBattleExitState);
        // The saga menu, once the intro video of its first opening has played.
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("sagaBattlesMenu") != null, 300));
    }

    [Fact]
    public void TheLogAndTheCardsPlayedFillAsCardsArePlayedAndTheBannerShowsWhoseTurnItIs() {
        StartSagaBattle(mulligan: false);
        // The player goes first, so its first turn begins with its effects still playing and the
        // player's banner up.
        Assert.True(EngineHost.RunUntil(() => Player.CurrentTurn == 1, 100));
        Assert.True(Player.IsPlayingEffects);
        Assert.True(Table.turnNotifier.playerNotifier.activeSelf && !Table.turnNotifier.enemyNotifier.activeSelf);
        Assert.True(PlayersMove());

        // A card of cost 0 with no ability, playable whatever the mana.
        CardInstance card = InHand<CardAllyAsset>("Squire", 0);
        PlayFromHand(card);
        Assert.True(PlayersMove());
        // The log line shows the card's name in the player's log colour; the log and the
        // cards-played list each hold just this entry.
        Assert.Equal("Squire", Table.logLine.lineText.text);
        Assert.Equal(Player.logLineColor, CardGameLogic.Instance.GetLastLogLineColor());
        Assert.Single(Table.log.list.itemList);
        Assert.Same(card, ((CardListItemData)Table.cardsPlayed.cardsPlayedList.itemList.Single().data).cardInst);

        EndTurn();
        Assert.True(EngineHost.RunUntil(() => Table.turnNotifier.enemyNotifier.activeSelf, 100));
        Assert.True(Bot.IsCurrent() && !Table.turnNotifier.playerNotifier.activeSelf);
        Assert.True(PlayersMove());
        int played = CardGameLogic.Instance.cardsPlayed.Count;
        // The list shows at most historyTurns entries: with 5 cards played and a historyTurns of
        // 3, it holds 3.
        Assert.Equal(Math.Min(played, Table.cardsPlayed.historyTurns), Table.cardsPlayed.cardsPlayedList.itemList.Count);
        // Each log line has its own item in the log list.
        Assert.Equal(CardGameLogic.Instance.logLines.Count, Table.log.list.itemList.Count);
        NoErrors();
    }

    // ---- the rules ----

    [Fact]
    public void OnlyCardsTheRulesAllowArePlayedAndARefusedOneSaysWhy() {
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        // The cost is one more than the mana the player has, so the card cannot be paid.
        CardInstance dear = InHand<CardAllyAsset>("Knight", Mana(Player) + 1);
        Assert.Equal(SideLogic.PlayCardStatus.NO_MANA, Player.CanPlayCard(dear));
        // The card is dropped anyway. It stays in the hand, and the tutorial message names the
        // missing mana; the search includes inactive children, so the widget is found even while
        // hidden.
        PlayFromHand(dear);
        Assert.True(PlayersMove());
        Assert.Contains(dear, Player.hand.Items);
        TutorialWidget messages = Table.GetComponentInChildren<TutorialWidget>(true);
        Assert.True(messages.messageWidget.gameObject.activeInHierarchy);
        Assert.Equal(GameText.Instance.tutorialWarningNotEnoughMana, messages.message.text);

        // Two cards a turn; an ally cannot attack in the turn it comes in.
        CardInstance first = InHand<CardAllyAsset>("Page", 0), second = InHand<CardAllyAsset>("Page", 0), third = InHand<CardAllyAsset>("Page", 0);
        PlayFromHand(first);
        Assert.True(PlayersMove());
        // A successful play hides the warning.
        Assert.False(messages.messageWidget.gameObject.activeInHierarchy);
        PlayFromHand(second);
        Assert.True(PlayersMove());
        // After two plays the third card reports NOT_ALLOWED_BY_ACTIONS, and first, which has just
        // come in, reports STUNNED for an attack.
        Assert.Equal(SideLogic.PlayCardStatus.NOT_ALLOWED_BY_ACTIONS, Player.CanPlayCard(third));
        Assert.Equal(SideLogic.PlayCardStatus.STUNNED, Player.CanPlayCard(first, SideLogic.PlayCardPurpose.MANUAL_ATTACK));
        CardInstance harmless = Ally(Player, "Recruit");
        // The stun is taken off so that the check goes on to the attack, which the -1 brings to
        // zero.
        harmless.AddAttrModfication(AttType.STUN_TTL, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
        harmless.AddAttrModfication(AttType.ATTACK, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
        Assert.Equal(SideLogic.PlayCardStatus.ALLY_ATTACK_ZERO, Player.CanPlayCard(harmless, SideLogic.PlayCardPurpose.MANUAL_ATTACK));

        // A full board takes no more allies; in the bot's turn the player's drop does nothing.
        Ally(Player, "Recruit");
        // This Recruit fills the board, so the third card now reports NO_INGAME_SLOTS.
        Assert.Equal(SideLogic.PlayCardStatus.NO_INGAME_SLOTS, Player.CanPlayCard(third));
        EndTurn();
        Assert.True(EngineHost.RunUntil(() => Bot.IsCurrent(), 100));
        PlayFromHand(third);
        // The drop is ignored: no card is taken up while the bot is current.
        Assert.Null(Player.CurrentCard);
        NoErrors();
    }

    [Fact]
    public void EachCardActionActsOnTheTargetsItFindsOrThePlayerTapsAndSoDoesTheHerosAbility() {
        // Booting first lets the card game asset be changed before the battle starts, and
        // StartSagaBattle then skips its own boot. A count of 0 lets this test play its six cards
        // in one turn.
        Boot();
        LevelManager.Instance.cardGameAsset.playerTurnPlayCardsCount = 0;
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        CardInstance enemyHero = Bot.characters[0];
        CardInstance left = Ally(Bot, "Scout"), right = Ally(Bot, "Scout");

        Play(InHand<CardActionAsset>("Bolt", 0, ModAtt(SideType.OTHER, CardTarget.CHARACTER, ChooseType.ALL, -3)));
        // The enemy hero starts at 20, and Bolt's 3 leaves it 17.
        Assert.Equal(17, Health(enemyHero));
        Play(InHand<CardActionAsset>("Volley", 0, ModAtt(SideType.OTHER, CardTarget.INGAME_ACTIVE, ChooseType.ALL, -1)));
        // Each Scout loses 1 and keeps 1.
        Assert.Equal(new[] { 1, 1 }, new[] { Health(left), Health(right) });
        // One of the two Scouts, chosen at random, loses its last point.
        Play(InHand<CardActionAsset>("Spark", 0, ModAtt(SideType.OTHER, CardTarget.INGAME_ACTIVE, ChooseType.RANDOM, -1)));
        // The fallen one leaves once its damage has shown.
        Assert.True(EngineHost.RunUntil(() => Bot.ingame.Count == 1, 100));
        Assert.Single(Bot.discard.Items);

        // The shipped Strike hits the enemy the player taps.
        CardInstance survivor = Bot.ingame[0], strike = CardManager.Instance.FindAvailableCardByName("Strike").CreateInstance(Player, -1);
        Player.hand.Add(strike);
        // Raises this turn's mana by Strike's cost, past the usual bound, so that Strike can be
        // paid.
        Player.m_SideInst.AddAttrModfication(AttType.MANA, null, null, TimeScope.END_TURN, ModificationType.VALUE_DELTA_NOBOUND, strike.asset.cost);
        PlayFromHand(strike);
        // Strike waits for a target to be tapped.
        Assert.True(EngineHost.RunUntil(() => Player.m_bInManualSelection, 100));
        Tap(Bot.FindCardWidget(survivor));
        Assert.True(EngineHost.RunUntil(() => Bot.ingame.Count == 0, 100));
        // The hero keeps 17, because Strike hit only the tapped Scout.
        Assert.Equal(17, Health(enemyHero));

        CardActionDrawCards draw = ScriptableObject.CreateInstance<CardActionDrawCards>();
        draw.actionPoint = ActionPoint.INSTANT;
        draw.drawCount = new ValueData { valueType = ValueType.DIRECT, value = 2 };
        // Counted before Insight is added, so the hand ends 2 up: +1 for Insight, -1 when it is
        // played, +2 drawn.
        int hand = Player.hand.Count, deck = Player.deck.CurrentCount();
        Play(InHand<CardActionAsset>("Insight", 0, draw));
        Assert.Equal(hand + 2, Player.hand.Count);
        Assert.Equal(deck - 2, Player.deck.CurrentCount());

        CardActionSummon summon = ScriptableObject.CreateInstance<CardActionSummon>();
        summon.actionPoint = ActionPoint.INSTANT;
        summon.summonables_names = new List<string> { "Guard" };
        CardActionGetInHand fetch = ScriptableObject.CreateInstance<CardActionGetInHand>();
        fetch.actionPoint = ActionPoint.INSTANT;
        fetch.summonables_names = new List<string> { "Veteran" };
        Play(InHand<CardActionAsset>("Rally", 0, summon, fetch));
        // Summon puts a Guard onto the player's empty board, and GetInHand puts a Veteran into the
        // hand.
        Assert.Equal("Guard", Player.ingame.Items.Single().GetDisplayName());
        Assert.Contains(Player.hand.Items, c => c.GetDisplayName() == "Veteran");

        // The hero's ability button, tapped: its shipped ability hits the enemy hero, once a turn,
        // paid in mana.
        Player.m_SideInst.AddAttrModfication(AttType.MANA, null, null, TimeScope.END_TURN, ModificationType.VALUE_DELTA_NOBOUND, 2);
        // Read after two mana were added for this turn, so the ability can be paid.
        int mana = Mana(Player);
        CardAbility button = ((CharacterListItem)Player.characters.ItemList[0]).cardAbility;
        // A touch that starts and ends on the button acts as a tap on it.
        Touch(button, Center(button), Center(button));
        Assert.True(PlayersMove());
        // 17, less the ability's 2, gives 15.
        Assert.Equal(15, Health(enemyHero));
        Assert.Equal(mana - Player.characters[0].asset.cost, Mana(Player));
        // Once used, the hero reports STUNNED for the rest of the turn.
        Assert.Equal(SideLogic.PlayCardStatus.STUNNED, Player.CanPlayCard(Player.characters[0]));
        NoErrors();
    }

    /// <summary>
    /// The player's card dragged onto the table, and its actions run out.
    /// </summary>
    static void Play(CardInstance card) {
        PlayFromHand(card);
        Assert.True(PlayersMove());
        Assert.DoesNotContain(card, Player.hand.Items);
    }

    [Fact]
    public void ChangesLastAsLongAsTheirTimeScopeAndAnArmorTakesTheFirstBlow() {
        Boot();
        // As in the test above, 0 lets all of this test's cards be played in one turn.
        LevelManager.Instance.cardGameAsset.playerTurnPlayCardsCount = 0;
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        CardInstance enemyHero = Bot.characters[0];
        // Hex lasts to the end of this turn, Curse to the end of the game.
        Play(InHand<CardActionAsset>("Hex", 0, ModAtt(SideType.OTHER, CardTarget.CHARACTER, ChooseType.ALL, -3, TimeScope.END_TURN)));
        Play(InHand<CardActionAsset>("Curse", 0, ModAtt(SideType.OTHER, CardTarget.CHARACTER, ChooseType.ALL, -2)));
        CardActionModAtt standard = ModAtt(SideType.OTHER, CardTarget.CHARACTER, ChooseType.ALL, -4, TimeScope.WHILE_CARD_INGAME);
        // The Bearer's action runs when it enters play and lasts while it stays there.
        standard.actionPoint = ActionPoint.ENTER_INGAME;
        CardInstance bearer = InHand<CardAllyAsset>("Bearer", 0, standard);
        Play(bearer);
        // 20 - 3 - 2 - 4 = 11.
        Assert.Equal(11, Health(enemyHero));

        // The bearer falls: its standard goes with it. A guard's armor takes the first blow.
        bearer.AddAttrModfication(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -10);
        Assert.True(EngineHost.RunUntil(() => !Player.ingame.Contains(bearer), 100));
        Assert.Contains(bearer, Player.discard.Items);
        // The Bearer's 4 comes back: 11 + 4 = 15.
        Assert.Equal(15, Health(enemyHero));
        CardInstance guard = Ally(Bot, "Guard");
        // Its card on the board shows the armor's icon until the armor is gone.
        Gfx2DListCtrlLite effects = ((CardViewIngame)Bot.FindCardWidget(guard).GetComponent<CardViewSelector>().currentView).specialEffectsView.effects_list;
        // The Guard's board card starts with one effect icon, its armor's.
        Assert.Single(effects.itemList);
        Play(InHand<CardActionAsset>("Jab", 0, ModAtt(SideType.OTHER, CardTarget.INGAME_ACTIVE, ChooseType.ALL, -1)));
        // The armor's 1 takes the blow, so health stays at 2 and armor goes to 0.
        Assert.Equal(new[] { 2, 0 }, new[] { Health(guard), guard.FindAttribute(AttType.ARMOR).Value });
        Assert.Empty(effects.itemList);

        EndTurn();
        Assert.True(EngineHost.RunUntil(() => Bot.IsCurrent(), 100));
        // Hex ends with the turn: 15 + 3 = 18.
        Assert.Equal(18, Health(enemyHero));
        NoErrors();
    }

    [Fact]
    public void TheBotTakesItsBestPlanAKillingBlowAndAFallenHeroLosesTheBattle() {
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        CardInstance hero = Player.characters[0];
        // A delta of 1 minus the current health leaves the hero at 1; from 20 the delta is -19.
        hero.AddAttrModfication(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, 1 - Health(hero));
        Ally(Player, "Guard");
        CardInstance recruit = Ally(Bot, "Recruit");
        // The stun is taken off so the Recruit can attack in the bot's coming turn, and discarding
        // the bot's hand leaves that attack as its only move.
        recruit.AddAttrModfication(AttType.STUN_TTL, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
        Bot.hand.Items.ForEach(Bot.Discard);

        EndTurn();
        Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() == "loseMenu" && !LevelManager.Instance.RequestInProgress, 600));
        // The last log line shows the Recruit striking the hero past the player's Guard.
        Assert.Equal("Recruit > " + hero.GetDisplayName(), CardGameLogic.Instance.logLines.Last().text);
        Assert.Equal(SideType.BOT_VSB, CardGameLogic.Instance.GameTypeObject.GetWinner());
        Assert.Equal(LevelManager.ExitGameState.Lose, ScenarioManager.Instance.lastBattleExitState);
        NoErrors();
    }

    [Fact]
    public void TheBotTriesEachTargetOfAnAttackOnItsOwnCopyAndStrikesOnlyTheBestOnce() {
        StartSagaBattle(mulligan: false);
        Assert.True(PlayersMove());
        // The bot plays a turn with its weights, then a veteran of its faces the player's guard.
        EndTurn();
        Assert.True(EngineHost.RunUntil(() => Bot.IsCurrent(), 100));
        Assert.True(PlayersMove());
        CardInstance guard = Ally(Player, "Guard");
        CardInstance veteran = Ally(Bot, "Veteran");
        // A plan's own copy of the table, as the bot's plan table makes it.
        BotSimContext plan = BotSimContext.Create((BotVSBLogic)Bot, Player, null).Clone();
        // Looked up by identity: true for the Veteran on the bot's side, false for the player's
        // Guard and hero.
        CardInstance attacker = plan.FindEntity(veteran.Identity, true);
        CardInstance guardSim = plan.FindEntity(guard.Identity, false);
        CardInstance heroSim = plan.FindEntity(Player.characters[0].Identity, false);
        int[] before = { Health(attacker), Health(guardSim), Health(heroSim) };

        BotSimAllyAttack.SimulateBestAttack(plan, attacker);
        // The guard's armor would take the veteran's blow and the guard strike back with its 3, so
        // the hero takes the veteran's 4, once; the guard and the veteran are untouched.
        Assert.Equal(new[] { before[0], before[1], before[2] - 4 }, new[] { Health(attacker), Health(guardSim), Health(heroSim) });
        // The Guard's armor is still 1, since the chosen attack went to the hero.
        Assert.Equal(1, guardSim.FindAttribute(AttType.ARMOR).Value);
        // The real cards still hold the values read from the copy, so the simulation changed the
        // copy only.
        Assert.Equal(before, new[] { Health(veteran), Health(guard), Health(Player.characters[0]) });
        NoErrors();
    }

    [Fact]
    public void AHotSeatBattleTakesTurnsBetweenTwoPeopleAtOneTable() {
        StartSagaBattle(mulligan: false, type: CardGameType.SYMMETRICAL);
        PlayerLogic second = Bot;
        // In this battle the second seat is a person, not a bot.
        Assert.False(second.IsBot());
        Assert.True(PlayersMove());
        CardInstance card = InHand<CardAllyAsset>("Squire", 0);
        PlayFromHand(card);
        Assert.True(PlayersMove());
        Assert.Contains(card, Player.ingame.Items);
        EndTurn();

        // The other person's ally, dragged onto the first's hero; then its end of turn.
        CardInstance raider = Ally(second, "Scout");
        raider.AddAttrModfication(AttType.STUN_TTL, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -1);
        // PlayersMove waits only for Player, so the second person's input state is awaited here.
        Assert.True(EngineHost.RunUntil(() => second.IsCurrent() && second.IsIdle() && second.stateMachineInstance.m_currentState.state.stateName == "SidePlayCardInput", 300));
        Attack(raider);
        // The Scout hits for 1, and 20 becomes 19.
        Assert.True(EngineHost.RunUntil(() => Health(Player.characters[0]) == 19 && second.IsIdle(), 100));
        // The same end-turn button ends the second person's turn.
        EndTurn();
        Assert.True(PlayersMove());
        Assert.Equal(2, Player.CurrentTurn);

        // -20 fells the second person's hero, so the first seat wins.
        second.characters[0].AddAttrModfication(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -20);
        Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() == "winMenu", 300));
        Assert.Equal(SideType.PLAYER_SYM1, CardGameLogic.Instance.GameTypeObject.GetWinner());
        NoErrors();
    }

    [Fact]
    public void ANewPlayerPlaysBothTutorialBattlesFromTheIntroToTheSagaMenuByTaps() {
        Boot();
        StoryWidget story = StoryManager.Instance.storyWidget.GetComponent<StoryWidget>();
        Assert.True(EngineHost.RunUntil(() => story.gameObject.activeInHierarchy, 600));
        while (story.gameObject.activeInHierarchy) Tap(story);
        Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() == "enterNameMenu", 600));
        Assert.True(EngineHost.TypeOnKeyboard("Ann"));
        for (int battle = 1; battle <= 2; battle++) {
            Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 600));
            // The loop's count is the tutorial battle's id, 1 and then 2.
            Assert.Equal(battle, ScenarioManager.Instance.SelectedBattle.id);
            TutorialWidget tutorial = Table.GetComponentInChildren<TutorialWidget>(true);
            if (battle == 2) {
                // The battle that brings the mulligan leads the player through it.
                MulliganWidget mulligan = Player.Widget.mulligan.GetComponent<MulliganWidget>();
                Assert.True(EngineHost.RunUntil(() => tutorial.inputReceiver.gameObject.activeSelf && mulligan.buttonContinue.gameObject.activeInHierarchy, 600));
                // Continue stays disabled until a card is marked.
                Assert.False(mulligan.buttonContinue.GetComponent<Gfx2DWindowButton>().interactive);
                Tap(mulligan.mulliganCardItemsList[0].mulliganCard);
                Assert.True(EngineHost.RunUntil(() => mulligan.buttonContinue.GetComponent<Gfx2DWindowButton>().interactive, 100));
                Tap(mulligan.buttonContinue);
            } else {
                // The first battle, before the mulligan is brought in, has none; it opens with a
                // message that waits for a tap.
                Assert.True(EngineHost.RunUntil(() => tutorial.tapToContinue.gameObject.activeInHierarchy, 600));
                Assert.Equal("Defeat the enemy hero to win", tutorial.mesageBottom.text);
                Tap(tutorial.tapToContinue);
                Assert.True(PlayersMove());
                Assert.False(Player.Widget.mulligan.gameObject.activeInHierarchy);
            }
            PlayToTheEnd();
            Assert.True(EngineHost.RunUntil(() => WindowManager.Instance.GetCurrentWindowId() == "winMenu" && !LevelManager.Instance.RequestInProgress, 600));
            // The enemy's stages play its cards.
            Assert.Contains(CardGameLogic.Instance.cardsPlayed, c => c.sideLogic == Bot);
            // The win screen goes on by taps to the next battle, after the last to the saga menu.
            CardGameLogic won = CardGameLogic.Instance;
            // The condition also gives the input. While the win menu is on top, its TouchArea is
            // tapped when shown, and any other window gets the back key. The wait ends, within
            // 3000, once battle 1 has given way to a new battle, or battle 2 to the saga menu.
            Assert.True(EngineHost.RunUntil(() => {
                string top = WindowManager.Instance.GetCurrentWindowId();
                Transform touch = top == "winMenu" ? GameObject.Find(top).transform.Find("TouchArea") : null;
                if (touch != null && touch.gameObject.activeInHierarchy) Tap(touch);
                // The menu's popups over it (quests) closed with the back key.
                else if (top != null && top != "winMenu") PressBack();
                return battle == 1 ? CardGameLogic.Instance != null && CardGameLogic.Instance != won : GameObject.Find("sagaBattlesMenu") != null;
            }, 3000));
        }
        // Winning both battles completes the tutorial.
        Assert.True(TutorialManager.Instance.IsTutorialCompleted());
        NoErrors();
    }
}
