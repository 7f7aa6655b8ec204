using System.Collections.Generic;
using System.Linq;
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
        // A player back after the tutorial whose daily reward and gift are not taken yet.
        LaunchSagaPlayer(player => {
            LocalSettings.SagaIntroMovieShown = true;
            player["giftsOpened"] = new JsonArray();
            player["dailyLoginDays"] = 0;
            player["dailyLoginLast"] = "";
        });
        int gold = Currency(Gold);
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
    public void AfterAWonBattleTheCompletedQuestIsClaimedAndThenTheDueMenuTutorialTakesItsTap() {
        // The menu tutorials not done; the win completes the victory quest.
        LaunchSagaPlayer(player => PopupsSeen());
        int gold = Currency(Gold);
        Assert.True(Run(() => TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE));

        Tap(Top<MenuSagaBattlesWndContent>().transform.Find("Battle11"));
        WinConfirmedBattle();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "questCompleted"));
        QuestCompletedWndContent window = Top<QuestCompletedWndContent>();
        // A moment later, as a person taps.
        EngineHost.Step(30);
        Assert.Equal("Win a battle", window.GetComponentInChildren<Gfx2DMesh_Text>().text);
        Tap(window.transform.Find("Claim"));
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Assert.Equal((gold + 100 + 100).ToString(), Top<MenuSagaBattlesWndContent>().m_sideContainer.coinsText.text);
        bool received = false;
        User.Instance.GetUserQuests(() => received = true, null);
        Assert.True(Run(() => received));
        Assert.Equal(QuestStatus.CLAIMED, User.Instance.GetUserQuestsCollection.quests.First(q => q.id == 1).status);

        // Then the bar's tutorial, due since the saga's was played, shows and its target takes the tap.
        Assert.True(Run(() => TutorialManager.Instance.IsMenuTutorialOnScreen() && TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS));
        Tap(Top<MenuSagaBattlesWndContent>().m_bottomContainer.transform.Find("MenuCards"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardCollectionMenu"));
    }

    [Fact]
    public void ASagaBattleWithoutEnoughEnergyStartsOnceTheRefillIsPaidInDiamonds() {
        MenuSagaConfirmBattleWndContent confirm = ConfirmSagaBattle(player => { });
        int diamonds = Currency(Diamonds);

        Tap(confirm.transform.Find("Play"));
        Assert.Equal("energyRefillPopup", windows.GetCurrentWindowId());
        Tap(Top<MenuEnergyRefillWndContent>().transform.Find("Refill"));
        Assert.True(Run(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning()));
        Assert.Equal(diamonds - 1, Currency(Diamonds));
        // The started battle's cost is taken from the refilled bar.
        Assert.Equal(UserEnergyManager.Instance.MaxEnergy - 5, UserEnergyManager.Instance.GetEnergy);
        Assert.Equal(CardGameType.VSBOT, LevelManager.Instance.GameType);
    }

    [Fact]
    public void WithoutEnergyOrDiamondsTheBattleIsNotStartedAndThePopupLeadsToTheShop() {
        MenuSagaConfirmBattleWndContent confirm = ConfirmSagaBattle(player => {
            JsonArray currencies = (JsonArray)player["inventory"]["currencies"];
            currencies.Remove(currencies.First(c => (int)c["id"] == Diamonds));
        });

        Tap(confirm.transform.Find("Play"));
        GenericPopup popup = Top<GenericPopup>();
        Assert.Equal("You need more Diamonds. Visit the shop to get some more.", popup.popupText.text);
        Tap(popup.btnRight);
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        Assert.True(windows.IsWindowIdFirst("shopMenu"));
        // Time brings points back, which the side bar shows while the shop stays open.
        UserEnergyManager.Instance.DateForMaxEnergy = System.DateTime.UtcNow.AddMinutes(17.5);
        Assert.True(Run(() => Top<MenuShopWndContent>().m_sideContainer.energyText.text == "2"));
    }

    /// <summary>
    /// The saga menu, with its popups seen on an earlier run, whose first battle's button opens
    /// the battle's confirmation; the energy bar is empty.
    /// </summary>
    MenuSagaConfirmBattleWndContent ConfirmSagaBattle(System.Action<JsonObject> set) {
        LaunchSagaPlayer(player => {
            PopupsSeen();
            player["energyFullAt"] = System.DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");
            set(player);
        });
        // A player who has done no menu tutorial is led to the battle by the saga's.
        Assert.True(Run(() => TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE));
        Tap(Top<MenuSagaBattlesWndContent>().transform.Find("Battle11"));
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
        // The tutorial keeps the confirmation on the back key.
        PressBack();
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
        return Top<MenuSagaConfirmBattleWndContent>();
    }

    [Fact]
    public void ThePhoneCallBattleHidesWhileTheIntervalSinceTheLastCallRuns() {
        // Phone calls open at level 2.
        LaunchSagaPlayer(player => {
            PopupsSeen();
            player["inventory"]["level"] = 2;
        });

        Tap(Top<MenuSagaBattlesWndContent>().m_bottomContainer.transform.Find("MenuPhonecalls"));
        MenuPhonecallsWndContent phonecalls = Top<MenuPhonecallsWndContent>();
        Assert.False(phonecalls.counterComp.IsLocked);
        Tap(phonecalls.holderBattle.transform.Find("Play"));
        Assert.Equal(Scenario.Type.PHONECALLS, ScenarioManager.Instance.SelectedBattle.scenario.type);
        QuitBattle();

        // The next call waits for the interval since this one.
        Assert.True(Run(() => windows.GetCurrentWindowId() == "sagaBattlesMenu"));
        Tap(Top<MenuSagaBattlesWndContent>().m_bottomContainer.transform.Find("MenuPhonecalls"));
        phonecalls = Top<MenuPhonecallsWndContent>();
        Assert.True(phonecalls.counterComp.IsLocked);
        Assert.False(phonecalls.holderBattle.gameObject.activeSelf);
        EngineHost.Step();
        System.TimeSpan interval = System.TimeSpan.FromMinutes(SystemSettings.Instance.GetPhonecallInterval);
        Assert.InRange(System.TimeSpan.Parse(phonecalls.counterComp.timer), interval.Subtract(System.TimeSpan.FromMinutes(1)), interval);
    }

    /// <summary>
    /// Once the started battle runs, its pause button and the pause window's quit.
    /// </summary>
    void QuitBattle() {
        Assert.True(Run(() => CardGameLogic.Instance != null && CardGameLogic.Instance.IsGameRunning()));
        Tap(CardGameLogic.Instance.widget.pauseButton);
        Tap(Top<PauseWndContent>().quitButton);
    }

    /// <summary>
    /// The saga menu's video and popups (starter pack, announcement) seen on an earlier run.
    /// </summary>
    static void PopupsSeen() {
        LocalSettings.SagaIntroMovieShown = true;
        LocalSettings.ShowStarterPackDetails = false;
        LocalSettings.AnnouncementsSeen = ";1";
    }

    [Fact]
    public void MainMenuButtonsStayLockedUntilTheBattleUnlockingThemOrTheirFeatureLevel() {
        SagaMenu();
        // The first tutorial battle opened the menus; the phone calls wait for level 2 (the features table).
        UnlockComponent phone = Bar(MainMenuItemType.MenuPhonecalls).GetComponent<UnlockComponent>();
        Assert.True(phone.IsLocked && phone.lockObject.gameObject.activeSelf);
        Assert.Single(Top<MainFrameTemplateWndContent>().m_bottomContainer.buttons, b => b.GetComponent<UnlockComponent>().IsLocked);
        // Neither the back key, nor a locked button, nor a battle not yet reached leaves the saga menu.
        PressBack();
        Tap(phone);
        Tap(Top<MenuSagaBattlesWndContent>().transform.Find("Battle12"));
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());

        User.Instance.Level = 2;
        Tap(Bar(MainMenuItemType.MenuCards));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "cardCollectionMenu"));
        Tap(Bar(MainMenuItemType.MenuPhonecalls));
        Assert.Equal("phonecallsMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void TheOptionsToggleTheMusicAndOpenTheAccountProfileLink() {
        SagaMenu();
        AudioManager audio = AudioManager.Instance;
        Tap(Bar(MainMenuItemType.MenuSettings));
        MenuOptionsWndContent options = Top<MenuOptionsWndContent>();
        Assert.Equal("ON", options.menuMusic.onOffText.text);
        Assert.Equal(User.Instance.GetUserCredentials.id.ToString(), options.userID.text);
        Tap(options.menuMusic);
        Assert.Equal("OFF", options.menuMusic.onOffText.text);
        Assert.True(!LocalSettings.MusicOn && audio.audioSource1.mute && audio.audioSource2.mute);
        // About shows over the options until its close.
        Tap(options.transform.Find("About"));
        Tap(Top<MenuWindowContent>().transform.Find("Close"));
        Assert.Equal("optionsMenu", windows.GetCurrentWindowId());

        Tap(options.transform.Find("Account"));
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Assert.True(Run(() => EngineHost.openedURLs.Count > 0));
        Assert.Equal("https://account.example/profile/" + User.Instance.GetUserCredentials.id, EngineHost.openedURLs[0]);
    }

    /// <summary>
    /// The button of the top window's bottom bar.
    /// </summary>
    static MainMenuButton Bar(MainMenuItemType type) {
        return Top<MainFrameTemplateWndContent>().m_bottomContainer.GetBottomMenuButton(type);
    }

    [Fact]
    public void TheSagaMenuShowsEachUnseenAnnouncementOnce() {
        // The starter pack's offer was shown on an earlier run.
        LaunchSagaPlayer(player => {
            LocalSettings.SagaIntroMovieShown = true;
            LocalSettings.ShowStarterPackDetails = false;
        });

        Assert.True(Run(() => windows.GetCurrentWindowId() == "genericAnnouncement"));
        GenericAnnouncementPopup popup = Top<GenericAnnouncementPopup>();
        Assert.Equal("Welcome", popup.titleText.text);
        Tap(popup.transform.Find("OK"));
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
        Assert.Equal(";1", LocalSettings.AnnouncementsSeen);

        // The next run shows it no more.
        EngineHost.Reset(dataPath);
        Launch();
        EngineHost.Step(60);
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
        SagaMenu();
        Tap(Bar(MainMenuItemType.MenuSettings));
        Tap(Top<MenuOptionsWndContent>().transform.Find("News"));
        GenericPopup popup = Top<GenericPopup>();
        Assert.Equal("No news available", popup.popupText.text);
        Assert.True(!popup.btnLeft.gameObject.activeSelf && popup.btnRight.gameObject.activeSelf && popup.GetComponent<MeshRenderer>().enabled);
        Assert.Equal("OK", popup.btnRight.text.text);
        Tap(popup.btnRight);
        Assert.Equal("optionsMenu", windows.GetCurrentWindowId());
        // The options have only the back key to leave, back to the menu below.
        PressBack();
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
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

    [Fact]
    public void ALevelUpToTheLastLevelFillsTheBarAndOpensEachBoxOfTheLevelsReward() {
        // 50 XP short of level 5, the last: the bar fills towards no next level.
        WinBattle(12, 950);
        Assert.Equal(5, User.Instance.Level);
        List<int> boxes = new List<int>();
        Assert.True(EngineHost.RunUntil(() => {
            string top = windows.GetCurrentWindowId();
            if (top == "openBoxMenu") {
                OpenBoxWndContent box = Top<OpenBoxWndContent>();
                boxes.Add(box.GetContext<OpenBoxWndContext>().productBoxId);
                OpenBoxByTaps(true);
                Tap(box.transform.Find("TapArea"));
            } else if (top != "questCompleted") {
                Tap(GameObject.Find(top).transform.Find("TapToContinue"));
            }
            return top == "questCompleted";
        }, 3000));
        // The box of level 2 and the two of level 5, each level the XP passed, then the battle's.
        Assert.Equal(new[] { 1, 2, 1, 2 }, boxes);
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
        Assert.False(box.noOfCardsHolder.gameObject.activeSelf);
        Tap(box.transform.Find("TapArea"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "questCompleted"));
        Assert.False(LevelManager.Instance.HasVisibleRewards());
        // The win opened the next battle in this run.
        Tap(Top<QuestCompletedWndContent>().transform.Find("Claim"));
        Tap(Top<MenuSagaBattlesWndContent>().transform.Find("Battle13"));
        Assert.Equal("sagaConfirmBattleMenu", windows.GetCurrentWindowId());
    }

    /// <summary>
    /// Battle battleId won after the player's XP on the server was set to xp: the enemy's hero
    /// falls, and a tap on the win screen goes on to the rewards.
    /// </summary>
    void WinBattle(int battleId, int xp) {
        // Battle 11 won before, which opens the next.
        Tap(SagaMenu(player => {
            PopupsSeen();
            player["wonBattles"] = new JsonArray(1, 2, 11);
            player["inventory"]["xp"] = xp;
        }).transform.Find("Battle" + battleId));
        WinConfirmedBattle();
    }

    /// <summary>
    /// The battle's confirmation played and the battle won.
    /// </summary>
    void WinConfirmedBattle() {
        Tap(Top<MenuSagaConfirmBattleWndContent>().transform.Find("Play"));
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
        LaunchSagaPlayer();
        Assert.Equal("sagaIntroVideoMenu", windows.GetCurrentWindowId());
        MenuSagaIntroVideoWndContent video = Top<MenuSagaIntroVideoWndContent>();
        AudioManager audio = AudioManager.Instance;
        // The music pauses for the video.
        Assert.True(video.videoPlayer.calls.Contains("Play") && !audio.audioSource1.isPlaying);

        // It shows until a tap skips it.
        EngineHost.Step(60);
        Tap(video);
        // The saga menu takes the video's place, which is kept as shown.
        Assert.True(windows.IsWindowIdFirst("sagaBattlesMenu"));
        Assert.True(LocalSettings.SagaIntroMovieShown);
        Assert.True(audio.audioSource1.isPlaying && audio.audioSource2.isPlaying);
    }

    [Fact]
    public void TheUpgradeTutorialLeadsFromTheShopThroughTheCardsToTheUpgradeAndIsKeptOnceDone() {
        // A player who has seen the starter pack's offer (whose window holds the menu tutorials back) and
        // played the saga's tutorial; the back key closing the announcement, the saga menu starts none.
        MenuSagaBattlesWndContent saga = SagaMenu(p => { LocalSettings.ShowStarterPackDetails = false; LevelManager.Instance.SetBoolKey("TutorialMenuStep_SAGA_TUT_REPEAT_CHOOSE_BATTLE", true); }, false);
        TutorialManager tutorial = TutorialManager.Instance;
        StoryWidget widget = StoryManager.Instance.storyWidget.GetComponent<StoryWidget>();
        Tap(saga.m_bottomContainer.transform.Find("MenuShop"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu"));
        EngineHost.Step();

        // The shop sends the player on to the cards: the story tells it, the hand points at the button, the rest of the bar takes no taps.
        Assert.Equal(TutorialMenuStep.UPGARDE_TUT_GO_TO_CARDS, tutorial.CurrentMenuTutorialStep);
        Assert.Equal("A card of yours can be upgraded. Open your cards.", widget.storyLine.boxText.text);
        Transform bar = Top<MenuShopWndContent>().m_bottomContainer.transform;
        System.Func<Vector2> hand = () => UnityEngine.Object.FindObjectsOfType<Gfx2DRect>().First(r => r.name.StartsWith(tutorial.menuTutorialHandPrefab.name)).position;
        Assert.Equal(bar.Find("MenuCards").GetComponent<Gfx2DRect>().position, hand());
        Assert.ThrowsAny<Xunit.Sdk.XunitException>(() => Tap(bar.Find("MenuPlay")));
        Tap(bar.Find("MenuCards"));
        Assert.Equal(TutorialMenuStep.UPGRADE_TUT_GO_TO_CARD_UPGRADE, tutorial.CurrentMenuTutorialStep);
        // The hand rests on the one card ready for an upgrade (the first); another takes no tap.
        Tap(Top<MenuCardCollectionWndContent>().cardsCollectionPage.cardsListDraw.itemList[3]);
        Assert.Equal("cardCollectionMenu", windows.GetCurrentWindowId());
        Assert.True(Run(() => hand() == Top<MenuCardCollectionWndContent>().cardsCollectionPage.cardsListDraw.itemList[0].GetComponent<Gfx2DRect>().position));
        Tap(Top<MenuCardCollectionWndContent>().cardsCollectionPage.cardsListDraw.itemList[0]);
        Tap(Top<MenuCardDetailsWndContent>().transform.Find("Upgrade"));
        Assert.True(Run(() => tutorial.IsMenuTutorialOnScreen() && tutorial.CurrentMenuTutorialStep == TutorialMenuStep.UPGARDE_TUT_CARD_UPGRADE_BTN));

        // The upgrade ends the tutorial, which leads back to the saga menu and never starts again: the menu starts the bar's next.
        Tap(Top<MenuCardUpgradeWndContent>().transform.Find("Upgrade"));
        Assert.False(tutorial.IsMenuTutorialActive());
        Assert.True(LevelManager.Instance.GetBoolKey("TutorialMenuStep_UPGARDE_TUT_CARD_UPGRADE_BTN"));
        Assert.True(Run(() => windows.GetCurrentWindowId() == "sagaBattlesMenu" && tutorial.CurrentMenuTutorialStep == TutorialMenuStep.DECK_EDIT_TUT_GO_TO_CARDS));
    }

    [Fact]
    public void ASlowRequestShowsTheConnectionWidgetWithATipUntilItIsAnswered() {
        SagaMenu();
        ConnectionWidget widget = UIManager.Instance.connectionWidget;
        // The shop fetches the player's offers before it opens.
        Tap(Bar(MainMenuItemType.MenuShop));
        Assert.True(Run(() => UIManager.Instance.IsConnectingFeedbackOnScreen()));
        Assert.Contains(widget.notificationWidget.textMessage.text, widget.tooltipAsset.texts);
        Assert.True(Run(() => windows.GetCurrentWindowId() == "shopMenu" && !UIManager.Instance.IsConnectingFeedbackOnScreen()));
        // The next wait shows another tip.
        string tip = widget.notificationWidget.textMessage.text;
        PressBack();
        Tap(Bar(MainMenuItemType.MenuShop));
        Assert.True(Run(() => UIManager.Instance.IsConnectingFeedbackOnScreen()));
        Assert.NotEqual(tip, widget.notificationWidget.textMessage.text);
    }

    [Fact]
    public void TheProfileButtonOpensTheProfileOnItsCurrentPageWhichShowsThePlayersAvatar() {
        SagaMenu();
        Tap(Bar(MainMenuItemType.MenuProfile));
        MenuProfileTabPageList list = Top<MenuWindowContent>().GetComponentInChildren<MenuProfileTabPageList>(true);
        // The player starts with avatar 1 of the avatars table.
        Assert.Equal(1, list.pages[0].userAvatarHolder.transform.childCount);
        Assert.Equal("avatar_1(Clone)", list.pages[0].userAvatarHolder.transform.GetChild(0).name);
        // Only the back key leaves it, back to the menu it opened over.
        PressBack();
        Assert.Equal("sagaBattlesMenu", windows.GetCurrentWindowId());
    }

    [Fact]
    public void TheUnityPopupFillsItsButtonSlotsInOrderAndAClearedSlotForgetsItsAction() {
        // Where no window system is up, errors show in the host's popup from Resources; a second error reuses it.
        Scenes.RegisterAll();
        List<string> pressed = new List<string>();
        GenericPopupButton[] Buttons(params string[] names) => System.Array.ConvertAll(names, n => new GenericPopupButton(n, () => pressed.Add(n)));

        ErrorHandler.OpenPopUp("ERROR", "Connection lost", false, Buttons("RETRY", "QUIT", "MORE"));
        UnityEngine.UI.Button[] buttons = Object.FindObjectOfType<UnityGenericPopup>().GetComponentsInChildren<UnityEngine.UI.Button>(true);
        Assert.Equal(new[] { "RETRY", "QUIT" }, buttons.Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text));
        Tap(buttons[1]);
        ErrorHandler.OpenPopUp("ERROR", "Connection lost", false, Buttons("OK"));
        Assert.False(buttons[1].gameObject.activeSelf);
        Tap(buttons[0]);
        Assert.Equal(new[] { "QUIT", "OK" }, pressed);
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
