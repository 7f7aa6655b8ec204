using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.User;
using UnityEngine;
using Xunit;

/// <summary>
/// The saga menu's popups (daily login, gift box, announcements), reward boxes, quests, saga and
/// phone-call battles, options, menu tutorial and story, popups and unlocks.
/// </summary>
[Collection("engine")]
public class MainMenuTests : MenuTest
{
    const int Gold = 5, Diamonds = 8;

    [Fact]
    public void TheSagaMenuOffersTheDailyRewardWhoseCollectClaimsItAndShowsTheCurrency() {
        Boot();
        int gold = Currency(Gold);
        LocalSettings.SagaIntroMovieShown = true;

        windows.OpenSagaBattlesMenuAsync();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "dailyLoginMenu"));
        Assert.Equal(1, User.Instance.GetUserDailyLoginSettings.userDailyLogin.currentDay);
        Tap(Top<MenuDailyLoginWndContent>().transform.Find("Collect"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "currencyRewardCardDetailsMenu"));
        Assert.Equal(gold + 50, Currency(Gold));

        // Its dismissal ends the login flow; the gift box comes next, opened by taps to its summary.
        Tap(Top<MenuCurrencyRewardCardDetailsWndContent>().transform.Find("Close"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "openBoxMenu"));
        OpenBoxWndContent box = Top<OpenBoxWndContent>();
        int diamonds = Currency(Diamonds);
        Assert.True(Run(() => box.rewardsList.Count > 0));
        Assert.Equal(diamonds, Currency(Diamonds) - box.rewardsList.Where(r => r.type == RewardType.PRODUCT).Sum(r => r.count));
        OpenBoxByTaps(true);
        Tap(box.transform.Find("TapArea"));
        Assert.NotEqual("openBoxMenu", windows.GetCurrentWindowId());
        bool claimed = false;
        User.Instance.GetUserDailyLogin(c => claimed = c, null);
        Assert.True(Run(() => claimed));
    }

    [Fact]
    public void TheAgendaTabBrowsesTheCalendarWithItsDayStatesAndCollectsNothing() {
        Boot();
        User.Instance.GetUserDailyLoginSettings.OnReceivedUserDailyLoginSettings("{\"dailySetId\": 1, \"currentDay\": 3, \"missedDays\": 2, \"claim\": true}");
        MyAgentaTab tab = new GameObject("tab").AddComponent<MyAgentaTab>();
        tab.windowId = "dailyLoginMenu";

        tab.OnPressed();
        MenuDailyLoginWndContent login = Top<MenuDailyLoginWndContent>();
        DailyLoginItemState[] states = login.dailyLoginItemsList.itemList.ConvertAll(i => ((DailyLoginItemData)i.data).state).ToArray();
        Assert.Equal(new[] { DailyLoginItemState.TAKEN, DailyLoginItemState.TAKEN, DailyLoginItemState.CURRENT, DailyLoginItemState.NOT_TAKEN,
            DailyLoginItemState.NOT_TAKEN, DailyLoginItemState.MISSED, DailyLoginItemState.MISSED }, states);
        Assert.Equal("2 Days until reset", login.remainingDaysText.text);
        Assert.True(login.closeBtn.activeSelf);
        int gold = Currency(Gold);
        Tap(login.transform.Find("Collect"));
        EngineHost.Step(30);
        Assert.Equal(gold, Currency(Gold));
        Tap(login.closeBtn.transform);
        Assert.Null(windows.GetCurrentWindowId());
    }

    [Fact]
    public void AWonBattleCompletesTheVictoryQuestWhoseWindowClaimsItsReward() {
        Boot();
        TutorialWon();
        ScenarioManager.Instance.SelectedBattle = ScenarioManager.Instance.FindScenarioBattle(11);
        int gold = Currency(Gold);

        BattleStatisticsManager.Instance.OnBattleEnd(LevelManager.ExitGameState.Win);
        EngineHost.Step(10);
        // The win menu asks for the quests.
        QuestsManager.Instance.mustRequestQuests = true;
        Assert.True(Run(() => windows.GetCurrentWindowId() == "questCompleted"));
        QuestCompletedWndContent window = Top<QuestCompletedWndContent>();
        Assert.Equal("Win a battle", window.GetComponentInChildren<Gfx2DMesh_Text>().text);
        window.CloseMenu();
        Assert.Null(windows.GetCurrentWindowId());
        Assert.Equal(gold + 100, Currency(Gold));
        bool received = false;
        User.Instance.GetUserQuests(() => received = true, null);
        Assert.True(Run(() => received));
        // The saga battle also counts for the three-battle quest.
        Assert.Equal(new[] { (QuestStatus.CLAIMED, 100), (QuestStatus.IN_PROGRESS, 33) }, User.Instance.GetUserQuestsCollection.quests.Select(q => (q.status, q.progress)));
    }

    [Fact]
    public void ASagaBattleWithoutEnoughEnergyStartsOnceTheRefillIsPaidInDiamonds() {
        MenuSagaConfirmBattleWndContent confirm = ConfirmSagaBattle(11);
        int diamonds = Currency(Diamonds);

        confirm.OnPlayBattleConfirmed();
        Assert.Equal("energyRefillPopup", windows.GetCurrentWindowId());
        Top<MenuEnergyRefillWndContent>().OnBtnRefill();
        Assert.True(Run(() => windows.GetCurrentWindowId() == null));
        Assert.Equal(diamonds - 1, Currency(Diamonds));
        // The started battle's cost is taken from the refilled bar.
        Assert.Equal(UserEnergyManager.Instance.MaxEnergy - 5, UserEnergyManager.Instance.GetEnergy);
        Assert.Equal(CardGameType.VSBOT, LevelManager.Instance.GameType);
    }

    [Fact]
    public void WithoutEnergyOrDiamondsTheBattleIsNotStartedAndThePopupLeadsToTheShop() {
        MenuSagaConfirmBattleWndContent confirm = ConfirmSagaBattle(12);
        User.Instance.GetInventory.currency_inventory.RemoveEntityOfId(Diamonds, Currency(Diamonds));

        confirm.OnPlayBattleConfirmed();
        GenericPopup popup = Top<GenericPopup>();
        Assert.Equal("You need more Diamonds. Visit the shop to get some more.", popup.popupText.text);
        popup.btnRight.onClick.Invoke();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        Assert.True(windows.IsWindowIdFirst("shopMenu"));
    }

    /// <summary>
    /// The saga menu, with its popups already seen, whose battle button opens the battle's
    /// confirmation; the energy bar is empty.
    /// </summary>
    MenuSagaConfirmBattleWndContent ConfirmSagaBattle(int battleId) {
        Boot();
        TutorialWon();
        User.Instance.nextDailyLoginDate = System.DateTime.MaxValue;
        User.Instance.GetCurrentGifts();
        GenericAnnouncementManager.Instance.HasAnnouncements = false;
        UserEnergyManager energy = UserEnergyManager.Instance;
        energy.DateForMaxEnergy = MelmeVio.Time.ServerTime.Instance.GetServerTime().AddSeconds(energy.MaxEnergy * energy.SecondsForEnergyPoint);
        windows.OpenWindow("sagaBattlesMenu", true);

        Top<MenuSagaBattlesWndContent>().OnBattlePressed(battleId);
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
        return Top<MenuSagaConfirmBattleWndContent>();
    }

    [Fact]
    public void ThePhoneCallBattleHidesWhileTheIntervalSinceTheLastCallRuns() {
        Boot();
        TutorialWon();
        // Phone calls open at level 2.
        User.Instance.Level = 2;
        System.DateTime now = MelmeVio.Time.ServerTime.Instance.GetServerTime();
        ScenarioManager.Instance.phonecallStartDate = now;

        windows.OpenWindow("phonecallsMenu", true);
        MenuPhonecallsWndContent phonecalls = Top<MenuPhonecallsWndContent>();
        Assert.True(phonecalls.counterComp.IsLocked);
        Assert.False(phonecalls.holderBattle.gameObject.activeSelf);
        EngineHost.Step();
        // The counter shows the time left before the next call.
        System.TimeSpan interval = System.TimeSpan.FromMinutes(SystemSettings.Instance.GetPhonecallInterval);
        Assert.InRange(System.TimeSpan.Parse(phonecalls.counterComp.timer), interval.Subtract(System.TimeSpan.FromMinutes(1)), interval);
        Assert.True(phonecalls.counterComp.timerTxt.gameObject.activeSelf);

        ScenarioManager.Instance.phonecallStartDate = now.Subtract(interval).AddSeconds(-2);
        EngineHost.Step();
        Assert.False(phonecalls.counterComp.IsLocked);
        Assert.True(phonecalls.holderBattle.gameObject.activeSelf);
    }

    [Fact]
    public void MainMenuButtonsStayLockedUntilTheBattleUnlockingThemOrTheirFeatureLevel() {
        Boot();
        TutorialWon();
        ScenarioBattle battle = ScenarioManager.Instance.FindScenarioBattle(12);
        battle.state = ScenarioState.LOCKED;
        battle.unlocks.Add(MainMenuItemType.MenuShop);
        MainMenuBottomContainer bar = new GameObject("bar").AddComponent<MainMenuBottomContainer>();
        foreach (MainMenuItemType type in new[] { MainMenuItemType.MenuShop, MainMenuItemType.MenuPhonecalls }) {
            MainMenuButton button = new GameObject(type.ToString()).AddComponent<MainMenuButton>();
            button.mainMenubuttonType = type;
            button.windowId = "shopMenu";
            button.gameObject.AddComponent<UnlockComponent>().mainMenuItemType = type;
            bar.buttons.Add(button);
        }
        UnlockComponent shop = bar.buttons[0].GetComponent<UnlockComponent>(), phone = bar.buttons[1].GetComponent<UnlockComponent>();

        bar.SetCurrentMenu(MainMenuItemType.MenuPlay);
        Assert.True(shop.IsLocked && shop.lockObject.gameObject.activeSelf && phone.IsLocked);
        bar.buttons[0].OnPressed();
        Assert.Null(windows.GetCurrentWindowId());

        battle.state = ScenarioState.UNLOCKED;
        User.Instance.Level = 2;
        bar.SetCurrentMenu(MainMenuItemType.MenuPlay);
        Assert.False(shop.IsLocked || shop.lockObject.gameObject.activeSelf || phone.IsLocked);
        bar.buttons[0].OnPressed();
        Assert.Equal("shopMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void TheOptionsToggleTheMusicAndOpenTheAccountProfileLink() {
        Boot();
        AudioManager audio = AudioManager.Instance;
        // The options window, under the id its menu button names (none in the code).
        GameObject templates = new GameObject("Templates", typeof(Gfx2DRect));
        templates.SetActive(false);
        MenuOptionsWndContent options = Child<MenuOptionsWndContent>(templates.GetComponent<Gfx2DRect>(), "optionsMenu");
        windows.windows.Add(new WindowManager.WindowDef { id = "optionsMenu", content = options });
        options.menuMusic = Child<MenuOptionsMenuEntry>(options, "music");
        options.menuMusic.menuType = MenuOptionsMenuEntry.OptionsMenuType.MUSIC_MENU;
        options.menuMusic.menuBtnContentType = MenuOptionsMenuEntry.OptionsMenuBtnContentType.ON_OFF_MENU;
        options.menuMusic.onText = "ON";
        options.menuMusic.offText = "OFF";
        MenuOptionsMenuEntry account = Child<MenuOptionsMenuEntry>(options, "account");
        account.menuType = MenuOptionsMenuEntry.OptionsMenuType.JALVABEX_ACCOUNT_MENU;

        windows.OpenWindow("optionsMenu", false);
        options = Top<MenuOptionsWndContent>();
        Assert.Equal("ON", options.menuMusic.onOffText.text);
        Assert.Equal(User.Instance.GetUserCredentials.id.ToString(), options.userID.text);
        // Each entry's press hands itself to the window.
        options.OnBtnPressed(options.menuMusic);
        Assert.Equal("OFF", options.menuMusic.onOffText.text);
        Assert.True(!LocalSettings.MusicOn && audio.audioSource1.mute && audio.audioSource2.mute);

        options.OnBtnPressed(options.transform.Find("account").GetComponent<MenuOptionsMenuEntry>());
        Assert.Null(windows.GetCurrentWindowId());
        Assert.True(Run(() => EngineHost.openedURLs.Count > 0));
        Assert.Equal("https://account.example/profile/" + User.Instance.GetUserCredentials.id, EngineHost.openedURLs[0]);
    }

    [Fact]
    public void TheSagaMenuShowsEachUnseenAnnouncementOnce() {
        Boot();
        User.Instance.nextDailyLoginDate = System.DateTime.MaxValue;
        User.Instance.GetCurrentGifts();
        // The starter pack's offer was shown on an earlier opening.
        LocalSettings.ShowStarterPackDetails = false;

        windows.OpenWindow("sagaBattlesMenu", true);
        Assert.True(Run(() => windows.GetCurrentWindowId() == "genericAnnouncement"));
        GenericAnnouncementPopup popup = Top<GenericAnnouncementPopup>();
        Assert.Equal("Welcome", popup.titleText.text);
        popup.OnBtnOk();
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Assert.Equal(";1", LocalSettings.AnnouncementsSeen);

        windows.CloseAllWindows();
        windows.OpenWindow("sagaBattlesMenu", true);
        EngineHost.Step(30);
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void TheGiftHandedOutIsTheOneInRangeEndingSoonestAndEachOnlyOnce() {
        AvailableGifts gifts = new AvailableGifts();
        gifts.FromPayload("[{\"id\": 1, \"startAt\": \"2020-01-01 00:00:00\", \"endAt\": \"2099-01-01 00:00:00\"},"
            + " {\"id\": 2, \"startAt\": \"2020-01-01 00:00:00\", \"endAt\": \"2098-01-01 00:00:00\"},"
            + " {\"id\": 3, \"startAt\": \"2090-01-01 00:00:00\", \"endAt\": \"2091-01-01 00:00:00\"},"
            + " {\"id\": 4, \"startAt\": \"2019-01-01 00:00:00\", \"endAt\": \"2020-01-01 00:00:00\"}]");
        Assert.Equal(2, gifts.GetGift().id);
        Assert.Equal(1, gifts.GetGift().id);
        Assert.Null(gifts.GetGift());
    }

    [Fact]
    public void PopupLayoutsShowTheirButtonsAndAButtonWithoutActionDismisses() {
        Boot();
        bool no = false, yes = false;
        windows.ShowGenericPopup(new GenericPopupContext(GenericPopupLayoutEnum.TWO_BUTTONS, "Sure?",
            new List<GenericPopupButton> { new GenericPopupButton("NO", () => no = true), new GenericPopupButton("YES", () => yes = true) }, false));
        GenericPopup popup = Top<GenericPopup>();
        Assert.True(popup.btnLeft.gameObject.activeSelf && popup.btnRight.gameObject.activeSelf && !popup.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(("NO", "YES"), (popup.btnLeft.text.text, popup.btnRight.text.text));
        popup.btnRight.onClick.Invoke();
        Assert.True(yes && !no);
        windows.CloseWindow();

        windows.ShowGenericPopup(new GenericPopupContext(GenericPopupLayoutEnum.MESSAGE_BUTTONS, "No news available", new List<GenericPopupButton> { new GenericPopupButton("OK") }, true));
        popup = Top<GenericPopup>();
        Assert.False(popup.btnLeft.gameObject.activeSelf);
        popup.btnRight.onClick.Invoke();
        Assert.Null(windows.GetCurrentWindowId());

        windows.ShowGenericPopup(new GenericPopupContext(GenericPopupLayoutEnum.NO_BUTTONS, "Connecting", new List<GenericPopupButton>(), true) { dismissOnPressOutside = true });
        popup = Top<GenericPopup>();
        Assert.False(popup.buttonsArea.activeSelf);
        popup.GetComponent<Gfx2DInputReceiverGeneric>().onPointerClick.Invoke();
        Assert.Null(windows.GetCurrentWindowId());
    }

    [Fact]
    public void TheTutorialIntroTellsItsStoryAsksTheNameThenStartsTheFirstTutorialBattle() {
        Launch();
        Assert.Equal("tutorialIntroMenu", windows.GetCurrentWindowId());
        StoryWidget widget = StoryManager.Instance.storyWidget.GetComponent<StoryWidget>();
        Assert.True(Run(() => widget.gameObject.activeInHierarchy));
        // Each tap dismisses a line; after the last the intro goes on to the name.
        for (int i = 0; i < 20 && widget.gameObject.activeInHierarchy; i++) {
            Tap(widget);
        }
        Assert.True(Run(() => windows.GetCurrentWindowId() == "enterNameMenu"));
        // An empty name opens the keyboard again.
        Assert.True(EngineHost.TypeOnKeyboard("  "));
        EngineHost.Step();
        Assert.Equal("enterNameMenu", windows.GetCurrentWindowId());
        Assert.True(EngineHost.TypeOnKeyboard(" Ann "));
        Assert.True(Run(() => windows.GetCurrentWindowId() == null));
        Assert.Equal("Ann", User.Instance.Name);
        Assert.Equal(1, ScenarioManager.Instance.SelectedBattle.id);
        Assert.Equal(CardGameType.TUTORIAL, LevelManager.Instance.GameType);
    }

    /// <summary>
    /// A story of one line per speaker, and the story manager's widget it shows in.
    /// </summary>
    static StoryWidget Story(string id, params string[] speakers) {
        StoryManager.Story story = new StoryManager.Story();
        story.id.m_value = id;
        foreach (string speaker in speakers) {
            story.lines.Add(new DialogueLine { displayName = speaker, textId = speaker });
        }
        StoryManager.Instance.stories.Add(story);
        return StoryManager.Instance.storyWidget.GetComponent<StoryWidget>();
    }

    [Fact]
    public void ALevelUpShowsItsUnlockedCardsAndTheNextLevelsThenTheFirstWonBattlesUnlocks() {
        // 20 XP short of level 2, which the battle's 80 reach.
        WinBattle(12, 80);

        BattleRewardCardUnlockWndContent unlock = Top<BattleRewardCardUnlockWndContent>();
        Assert.Equal(("LEVEL 2", "LEVEL 3 UNLOCK"), (unlock.title.text, unlock.btnText.text));
        Assert.Equal(new[] { 106 }, UnlockedCards(unlock.elems));
        Tap(unlock.transform.Find("NextLevel"));
        BattleRewardNextCardUnlockWndContent next = Top<BattleRewardNextCardUnlockWndContent>();
        Assert.Equal("LEVEL 3 UNLOCKS", next.title.text);
        Assert.Equal(new[] { 103 }, UnlockedCards(next.elems));
        Tap(next.transform.Find("Close"));
        Tap(unlock.transform.Find("TapToContinue"));
        unlock = Top<BattleRewardCardUnlockWndContent>();
        Assert.Equal("THE CROSSING", unlock.title.text);
        Assert.Equal(new[] { 104 }, UnlockedCards(unlock.elems));
        // Then the boxes: the level's, then the battle's.
        Tap(unlock.transform.Find("TapToContinue"));
        Assert.Equal(1, Top<OpenBoxWndContent>().GetContext<OpenBoxWndContext>().productBoxId);
    }

    static int[] UnlockedCards(GameObject[] elems) {
        return elems.Where(e => e.activeSelf).Select(e => ((CardFullItemData)e.GetComponentInChildren<CardFullWithUIDetailsItem>().data).cardAsset.id).ToArray();
    }

    [Fact]
    public void TheRewardBoxOfAWonBattleOpensByTapsBackToTheSagaMenu() {
        WinBattle(12, 0);
        Tap(Top<BattleRewardCardUnlockWndContent>().transform.Find("TapToContinue"));

        // The battle's box, opened by a tap for each reward, back to the saga menu, which shows
        // the quest the win completed.
        OpenBoxWndContent box = Top<OpenBoxWndContent>();
        Assert.Equal(2, box.GetContext<OpenBoxWndContext>().productBoxId);
        OpenBoxByTaps(false);
        Tap(box.transform.Find("TapArea"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "questCompleted"));
        Assert.False(LevelManager.Instance.HasVisibleRewards());
    }

    /// <summary>
    /// Battle battleId won after the player's XP on the server was set to xp: the enemy's hero
    /// falls, and a tap on the win screen goes on to the rewards.
    /// </summary>
    void WinBattle(int battleId, int xp) {
        Boot();
        TutorialWon();
        User.Instance.nextDailyLoginDate = System.DateTime.MaxValue;
        User.Instance.GetCurrentGifts();
        GenericAnnouncementManager.Instance.HasAnnouncements = false;
        LocalSettings.ShowStarterPackDetails = false;
        JsonObject state = (JsonObject)typeof(GameServerStandIn.GameServer).GetField("state", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        state["players"][User.Instance.GetUserCredentials.id.ToString()]["inventory"]["xp"] = xp;
        ScenarioManager.Instance.SelectedBattle = ScenarioManager.Instance.FindScenarioBattle(battleId);
        windows.OpenWindow("sagaConfirmBattleMenu");
        Top<MenuSagaConfirmBattleWndContent>().OnPlayBattleConfirmed();
        Assert.True(EngineHost.RunUntil(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning(), 300));
        // The player keeps the opening hand; on the first turn the enemy's hero falls.
        PlayerLogic side = (PlayerLogic)CardGameLogic.Instance.Player1;
        bool struck = false;
        EngineHost.RunUntil(() => {
            MulliganWidget mulligan = side.Widget.mulligan.GetComponent<MulliganWidget>();
            if (mulligan.gameObject.activeInHierarchy && mulligan.buttonContinue.gameObject.activeInHierarchy) {
                Tap(mulligan.buttonContinue);
            } else if (!struck && side.IsCurrent() && side.IsIdle()) {
                CardGameLogic.Instance.Player2.characters[0].AddAttrModfication(AttType.HEALTH, null, null, TimeScope.END_GAME, ModificationType.VALUE_DELTA, -100);
                struck = true;
            }
            return windows.GetCurrentWindowId() == "winMenu";
        }, 5000);
        // Taps on the win screen are taken once its XP bar has filled.
        Assert.True(EngineHost.RunUntil(() => {
            if (windows.GetCurrentWindowId() == "winMenu") Tap(Top<WinMenuWndContent>().touchArea.transform);
            return windows.GetCurrentWindowId() != "winMenu";
        }, 3000));
    }

    [Fact]
    public void TheFirstSagaOpeningPlaysTheIntroVideoWhoseSkipLeadsToTheSagaMenu() {
        Boot();
        AudioManager audio = AudioManager.Instance;

        windows.OpenSagaBattlesMenuAsync();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "sagaIntroVideoMenu"));
        MenuSagaIntroVideoWndContent video = Top<MenuSagaIntroVideoWndContent>();
        // The music pauses for the video.
        Assert.True(video.videoPlayer.calls.Contains("Play") && !audio.audioSource1.isPlaying);
        video.OnTouch();
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Assert.True(audio.audioSource1.isPlaying && audio.audioSource2.isPlaying);
        windows.CloseAllWindows();
        Assert.True(LocalSettings.SagaIntroMovieShown);
    }

    [Fact]
    public void AMenuTutorialStageTellsItsStoryPutsTheHandOnItsElementAndIsKeptOnceValidated() {
        Boot();
        StoryWidget widget = Story("shop_tutorial", "Guide");
        TutorialManager tutorial = TutorialManager.Instance;
        tutorial.tutorialMenuAsset.stages = new List<TutorialMenuAsset.Stage> { new TutorialMenuAsset.Stage {
            current = TutorialMenuStep.SHOP_FREE_BOX_DONE, next = TutorialMenuStep.NONE, storyId = new StoryIdEnum { m_value = "shop_tutorial" },
            currentElementTutorialized = ActiveTutorialTargetIdEnum.MainMenuShop, handType = TutorialManager.MenuTutorialHandType.HAND_TAP,
            inactiveElementsList = new List<ActiveTutorialTargetIdEnum>() } };
        Gfx2DRect shop = null;
        foreach (var (id, x) in new[] { (ActiveTutorialTargetIdEnum.MainMenuCards, 100f), (ActiveTutorialTargetIdEnum.MainMenuShop, 300f) }) {
            shop = new GameObject(id.ToString()).AddComponent<Gfx2DRect>();
            shop.position = new Vector2(x, 40f);
            ActiveTutorialComponent element = shop.gameObject.AddComponent<ActiveTutorialComponent>();
            element.activeTutorialTargetId = id;
            element.objectRect = shop;
        }
        bool finished = false;

        tutorial.StartFirstStage(TutorialMenuStep.SHOP_FREE_BOX_DONE, () => finished = true);
        EngineHost.Step();
        Assert.True(tutorial.IsMenuTutorialOnScreen() && widget.gameObject.activeSelf);
        Assert.Equal(shop.position, UnityEngine.Object.FindObjectsOfType<Gfx2DRect>().First(r => r.name.StartsWith(tutorial.menuTutorialHandPrefab.name)).position);
        tutorial.ValidateStep(TutorialMenuStep.SHOP_FREE_BOX_DONE);
        Assert.True(finished && !tutorial.IsMenuTutorialActive() && !widget.gameObject.activeSelf);
        Assert.True(LevelManager.Instance.GetBoolKey("TutorialMenuStep_SHOP_FREE_BOX_DONE"));
    }

    [Fact]
    public void ASlowRequestShowsTheConnectionWidgetWithATipUntilItIsAnswered() {
        Boot();
        ConnectionWidget widget = UIManager.Instance.connectionWidget;
        widget.tooltipAsset = ScriptableObject.CreateInstance<TextsTooltipsAsset>();
        widget.tooltipAsset.texts = new List<string> { "Decks hold ten cards." };
        RequestBase request = Util.GetStubRequestWait1Sec();
        request.showConnectingFeedback = true;
        bool answered = false;
        request.SetCallbacks(r => answered = true);

        RequestManagerPlayer.Instance.MakeRequest(request);
        Assert.True(Run(() => UIManager.Instance.IsConnectingFeedbackOnScreen()));
        Assert.Equal("Decks hold ten cards.", widget.notificationWidget.textMessage.text);
        Assert.True(Run(() => answered));
        Assert.True(Run(() => !UIManager.Instance.IsConnectingFeedbackOnScreen()));
    }

    [Fact]
    public void TheProfileButtonOpensTheProfileOnItsCurrentPageWhichShowsThePlayersAvatar() {
        Boot();
        Art("avatar_1");
        MainMenuButton button = new GameObject("profile").AddComponent<MainMenuButton>();
        button.mainMenubuttonType = MainMenuItemType.MenuProfile;
        button.windowId = "profileMenu";

        button.OnPressed();
        MenuProfileTabPageList list = Top<MenuWindowContent>().GetComponentInChildren<MenuProfileTabPageList>(true);
        // The player starts with avatar 1 of the avatars table.
        Assert.Equal("avatar_1(Clone)", list.pages[0].userAvatarHolder.transform.GetChild(0).name);
        list.ShowPage(0);
        Assert.Equal(1, list.pages[0].userAvatarHolder.transform.childCount);
    }

    [Fact]
    public void TheUnityPopupFillsItsButtonSlotsInOrderAndAClearedSlotForgetsItsAction() {
        UnityGenericPopup popup = new GameObject("popup").AddComponent<UnityGenericPopup>();
        UnityEngine.UI.Button[] buttons = { new GameObject("b1").AddComponent<UnityEngine.UI.Button>(), new GameObject("b2").AddComponent<UnityEngine.UI.Button>() };
        UnityEngine.UI.Text[] texts = { new GameObject("t1").AddComponent<UnityEngine.UI.Text>(), new GameObject("t2").AddComponent<UnityEngine.UI.Text>() };
        typeof(UnityGenericPopup).GetField("buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(popup, buttons);
        typeof(UnityGenericPopup).GetField("buttonsText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(popup, texts);
        List<string> pressed = new List<string>();

        foreach (string name in new[] { "RETRY", "QUIT", "MORE" }) {
            popup.AddButton(new GenericPopupButton(name, () => pressed.Add(name)));
        }
        Assert.Equal(("RETRY", "QUIT"), (texts[0].text, texts[1].text));
        buttons[1].onClick.Invoke();
        popup.ClearButtons();
        Assert.False(buttons[0].gameObject.activeSelf || buttons[1].gameObject.activeSelf);
        popup.AddButton(new GenericPopupButton("OK", () => pressed.Add("OK")));
        buttons[0].onClick.Invoke();
        Assert.Equal(new[] { "QUIT", "OK" }, pressed);
    }

    /// <summary>
    /// The tutorial won: the saga and phone-call battles are open.
    /// </summary>
    static void TutorialWon() {
        foreach (Scenario scenario in ScenarioManager.Instance.scenarioManagerAsset.Scenarios) {
            foreach (ScenarioBattle battle in scenario.battles) {
                battle.state = scenario.type == Scenario.Type.TUTORIAL ? ScenarioState.WON : ScenarioState.UNLOCKED;
            }
        }
    }

    /// <summary>
    /// A product's art: a prefab under Resources, which its resource names.
    /// </summary>
    static GameObject Art(string productId) {
        GameObject art = new GameObject(productId, typeof(Gfx2DRect));
        art.SetActive(false);
        EngineHost.RegisterPrefab(productId, () => art);
        LevelManager.Instance.productsAsset.FindProductById(productId).uiPrefabRes.path = "Assets/Resources/" + productId;
        return art;
    }

    /// <summary>
    /// The box on top opened by a tap; then, each once the last reveal has ended, a tap for each
    /// reward, or the skip button, up to its summary.
    /// </summary>
    static void OpenBoxByTaps(bool skip) {
        OpenBoxWndContent box = Top<OpenBoxWndContent>();
        Component tap = box.transform.Find("TapArea");
        Assert.True(Run(() => box.rewardsList.Count > 0));
        int distinct = box.rewardsList.Select(r => r.referenceId).Distinct().Count();
        Tap(tap);
        if (skip) {
            // Once the first reward is shown.
            Assert.True(Run(() => box.btnSkip.gameObject.activeInHierarchy && box.summaryList.itemList.Count == 1));
            Tap(box.btnSkip);
        }
        // The last reward's copies show once its reveal has ended.
        Assert.True(EngineHost.RunUntil(() => {
            if (box.rewardsList.Count > 0) Tap(tap);
            return box.rewardsList.Count == 0 && ((OpenBoxRewardTemplateItem)box.rewardsItemsList.itemList.Last()).cardNoOfCopies.gameObject.activeSelf;
        }, 3000));
        Assert.Equal(distinct, box.summaryList.itemList.Count);
    }
}
