using System.Collections.Generic;
using System.Linq;
using MelmeVio;
using MelmeVio.Data;
using MelmeVio.User;
using PELDENOR.AssetBundles;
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
        Boot("currency_gold", "currency_diamond", "box_gift");
        Window<MenuSagaBattlesWndContent>("sagaBattlesMenu");
        DailyLoginWindow();
        Window<MenuCurrencyRewardCardDetailsWndContent>("currencyRewardCardDetailsMenu");
        Window<Gfx2DWindowContent>("openBoxMenu");
        int gold = Currency(Gold);
        LocalSettings.SagaIntroMovieShown = true;

        windows.OpenSagaBattlesMenuAsync();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "dailyLoginMenu"));
        Assert.Equal(1, User.Instance.GetUserDailyLoginSettings.userDailyLogin.currentDay);
        Top<MenuDailyLoginWndContent>().OnCollectBtnPressed();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "currencyRewardCardDetailsMenu"));
        Assert.Equal(gold + 50, Currency(Gold));

        // Its dismissal ends the login flow; the gift comes next.
        Top<MenuCurrencyRewardCardDetailsWndContent>().OnCloseAction();
        Assert.True(Run(() => windows.GetCurrentWindowId() == "openBoxMenu"));
        bool claimed = false;
        User.Instance.GetUserDailyLogin(c => claimed = c, null);
        Assert.True(Run(() => claimed));
    }

    [Fact]
    public void TheAgendaTabBrowsesTheCalendarWithItsDayStatesAndCollectsNothing() {
        Boot("currency_gold", "currency_diamond");
        DailyLoginWindow();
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
        login.OnCollectBtnPressed();
        EngineHost.Step(30);
        Assert.Equal(gold, Currency(Gold));
        login.OnKeyBackPressed();
        Assert.Null(windows.GetCurrentWindowId());
    }

    [Fact]
    public void ATutorialRewardBoxOpensOnTapRevealsItsRewardsThenSkipsTheRestToTheSummary() {
        Boot("currency_gold", "currency_diamond", "box_gift");
        OpenBoxWindow();
        BattleCardRewardItem item = Child<BattleCardRewardItem>(windows, "reward");
        item.cardBack = Child<Gfx2DRect>(item, "back");
        item.cardBack.gameObject.AddComponent<ActiveTutorialComponent>();
        item.SetItem(new BattleCardRewardItemData((Reward)new ServerReward { type = ServerRewardType.GachaBox, referenceId = 2, count = 1 }));
        bool boxClosed = false;
        item.onBoxClosed.AddListener(() => boxClosed = true);
        int diamonds = Currency(Diamonds);

        item.OnItemPressed();
        OpenBoxWndContent box = Top<OpenBoxWndContent>();
        Assert.True(Run(() => box.rewardsList.Count > 0));
        int expected = diamonds + box.rewardsList.Where(r => r.type == RewardType.PRODUCT).Sum(r => r.count);
        int distinct = box.rewardsList.Select(r => r.referenceId).Distinct().Count();
        Assert.Equal(expected, Currency(Diamonds));
        box.OnTapToContinue(true);
        Assert.True(Run(() => box.rewardsItemsList.itemList.Count == 1));
        // The reveal animation's end hands the card to the summary.
        box.AddSummaryRewardItem((OpenBoxRewardTemplateItem)box.rewardsItemsList.itemList[0]);
        box.OnBtnSkip();
        Assert.Equal(distinct, box.summaryList.itemList.Count);
        Assert.Empty(box.rewardsList);
        box.OnTapToContinue(true);
        Assert.Null(windows.GetCurrentWindowId());
        Assert.True(boxClosed && ((BattleCardRewardItemData)item.data).isRevealed);
    }

    [Fact]
    public void AWonBattleCompletesTheVictoryQuestWhoseWindowClaimsItsReward() {
        Boot("currency_gold", "currency_diamond");
        Scenarios();
        QuestCompletedWndContent window = Window<QuestCompletedWndContent>("questCompleted");
        MenuQuestsItem quest = Prefab<MenuQuestsItem>("quest");
        quest.QuestDescPart = Child<Gfx2DMesh_Text>(quest, "description").gameObject;
        window.questItemPrefab = quest.gameObject;
        window.questItemBackground = Child<Gfx2DRect>(window, "background").gameObject;
        AddManager<BattleStatisticsManager>("Statistics");
        ScenarioManager.Instance.SelectedBattle = ScenarioManager.Instance.FindScenarioBattle(11);
        int gold = Currency(Gold);

        BattleStatisticsManager.Instance.OnBattleEnd(LevelManager.ExitGameState.Win);
        EngineHost.Step(10);
        // The win menu asks for the quests.
        QuestsManager.Instance.mustRequestQuests = true;
        Assert.True(Run(() => windows.GetCurrentWindowId() == "questCompleted"));
        window = Top<QuestCompletedWndContent>();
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
        Window<MenuEnergyRefillWndContent>("energyRefillPopup");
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
        PopupWindow();
        Window<Gfx2DWindowContent>("shopMenu");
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
        Boot("currency_gold", "currency_diamond");
        Scenarios();
        Window<MenuSagaBattlesWndContent>("sagaBattlesMenu");
        Window<MenuSagaConfirmBattleWndContent>("sagaConfirmBattleMenu");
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

    GenericPopup PopupWindow() {
        GenericPopup popup = Window<GenericPopup>("genericPopup");
        popup.gameObject.AddComponent<MeshRenderer>();
        return popup;
    }

    /// <summary>
    /// The scenarios as the server numbers them: the tutorial (won), the saga and the phone calls,
    /// their battles' energy costs as in the server's table.
    /// </summary>
    static void Scenarios() {
        List<Scenario> scenarios = ScenarioManager.Instance.scenarioManagerAsset.Scenarios;
        Deck deck = User.Instance.GetDefaultDeck();
        foreach (var (id, type, battles) in new[] { (1, Scenario.Type.TUTORIAL, new[] { 1, 2 }), (2, Scenario.Type.ADVENTURE, new[] { 11, 12, 13 }), (3, Scenario.Type.PHONECALLS, new[] { 21, 22 }) }) {
            Scenario scenario = new Scenario { id = id, type = type, state = ScenarioState.UNLOCKED };
            foreach (int battle in battles) {
                scenario.battles.Add(new ScenarioBattle { id = battle, name = "battle " + battle, energyCost = type == Scenario.Type.PHONECALLS ? 3 : 5, scenario = scenario,
                    playerDeck = deck, enemyDeck = deck,
                    state = type == Scenario.Type.TUTORIAL ? ScenarioState.WON : ScenarioState.UNLOCKED });
            }
            scenarios.Add(scenario);
        }
    }

    /// <summary>
    /// The box window with its reveal and summary lists, and the art of the gift box: a prefab
    /// with its opening animation.
    /// </summary>
    void OpenBoxWindow() {
        OpenBoxWndContent box = Window<OpenBoxWndContent>("openBoxMenu");
        OpenBoxRewardTemplateItem reward = Prefab<OpenBoxRewardTemplateItem>("reward");
        reward.cardItemPrefab = Prefab<Gfx2DRect>("card").gameObject;
        reward.cardInfoAsset = ScriptableObject.CreateInstance<CardInfoAsset>();
        reward.cardGameAsset = ScriptableObject.CreateInstance<CardGameAsset>();
        UnityEngine.Object.FindObjectOfType<CardViewManager>().cardViewConfigDetailAlly = new CardViewConfig { cardSelectionPrefab = Prefab<CardViewColorSelection>("selection").gameObject };
        box.rewardsItemsList = Child<Gfx2DListCtrlLite>(box, "reveal");
        box.rewardsItemsList.templateItem = reward;
        box.summaryList = Child<Gfx2DListCtrl>(box, "summary");
        box.summaryList.templateItem = reward;
        box.tapToContinue = Child<Gfx2DRect>(box, "tap").gameObject;
        Child<LocalizedTextsComponent>(box.tapToContinue.GetComponent<Gfx2DRect>(), "text");
        box.giftMessage = Child<Gfx2DMesh_TextNoColor>(Child<Gfx2DRect>(box, "gift"), "message");
        GameObject bundles = new GameObject("Bundles");
        bundles.SetActive(false);
        AssetBundlesManager.Instance = bundles.AddComponent<AssetBundlesManager>();
        EngineHost.RegisterPrefab("BoxGift", () => {
            GameObject art = new GameObject("BoxGift", typeof(Gfx2DRect));
            art.AddComponent<BoxAnimationsComponent>().animEvents.Add(new BoxAnimationsComponent.BoxAnimEvent { type = BoxAnimationsComponent.BoxAnimType.OPEN_BOX });
            return art;
        });
        LevelManager.Instance.productsAsset.FindProductById("box_gift").uiPrefabRes.path = "Assets/Resources/BoxGift";
    }

    /// <summary>
    /// The daily login window: its calendar's days and the agenda tabs.
    /// </summary>
    void DailyLoginWindow() {
        MenuDailyLoginWndContent login = Window<MenuDailyLoginWndContent>("dailyLoginMenu");
        login.dailyLoginItemsList = Child<Gfx2DListCtrlLite>(login, "days");
        login.dailyLoginItemsList.templateItem = Prefab<Gfx2DListItem>("day");
        login.myAgendaTabPrefab = Prefab<MyAgendaTabsContainer>("agenda").gameObject;
    }
}
