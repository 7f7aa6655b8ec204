using MelmeVio.User;
using MelmeVio.Time;

/// <summary>
/// The saga menu ("sagaBattlesMenu"), the menus' home. Once per opening it shows, one after the
/// other, the day's login reward (when due), a gift box, the starter pack offer (the first time)
/// and the announcements, then starts the saga's menu tutorial, or else the bar's. An unlocked
/// battle's button selects the battle and opens its confirmation ("sagaConfirmBattleMenu").
/// </summary>
public class MenuSagaBattlesWndContent : MainFrameTemplateWndContent
{
    private bool popupsShown;
    private bool menuTutorialDue;

    public override void OnOpen()
    {
        base.OnOpen();
        popupsShown = false;
        menuTutorialDue = false;
    }

    /// <summary>
    /// Also runs each time a window on top closes and resumes this one; the popups start only once.
    /// </summary>
    public override void OnOpenComplete()
    {
        Setup(MainMenuItemType.MenuPlay);
        base.OnOpenComplete();
        if (!popupsShown)
        {
            popupsShown = true;
            ShowDailyLogin();
        }
        else if (menuTutorialDue)
        {
            StartMenuTutorial();
        }
    }

    /// <summary>
    /// The login state is asked for once User.nextDailyLoginDate is reached (then again the next
    /// day), from the level the game settings give; the window opens while today's reward is not
    /// claimed.
    /// </summary>
    private void ShowDailyLogin()
    {
        User user = User.Instance;
        if (user.Level < SystemSettings.Instance.MinLevelDailyLogin || ServerTime.Instance.GetServerTime() < user.nextDailyLoginDate)
        {
            ShowGift();
            return;
        }
        user.GetUserDailyLogin(delegate (bool claimed)
        {
            user.nextDailyLoginDate = ServerTime.Instance.GetServerTime().Date.AddDays(1);
            if (claimed)
            {
                ShowGift();
                return;
            }
            WindowManager.Instance.OpenWindow("dailyLoginMenu", false, new MenuDailyLoginWndContext { onFlowFinished = ShowGift });
        }, ShowGift);
    }

    /// <summary>
    /// Opens the gift the server hands out now, as a box with the gift's description.
    /// </summary>
    private void ShowGift()
    {
        GachaGift gift = User.Instance.GetCurrentGifts();
        if (gift == null)
        {
            ShowStarterPack();
            return;
        }
        gift.GetFirstReward(delegate (int boxId)
        {
            WindowManager.Instance.OpenWindow("openBoxMenu", false, new OpenBoxWndContext(boxId, OpenBoxWndContext.Origin.GIFT_BOX, ShowStarterPack, gift.description));
        });
    }

    /// <summary>
    /// While the starter pack's window shows, the announcements wait for the next opening.
    /// </summary>
    private void ShowStarterPack()
    {
        User.Instance.GetStarterPackManager().Check(ShowAnnouncements);
    }

    private void ShowAnnouncements()
    {
        GenericAnnouncementManager.Instance.CheckAnnouncements(StartMenuTutorial);
    }

    /// <summary>
    /// Waits while a window (a completed quest's, for one) is over this one or is still to show.
    /// </summary>
    private void StartMenuTutorial()
    {
        menuTutorialDue = WindowManager.Instance.GetCurrentWindowId() != gameObject.name || QuestsManager.Instance.GetCompletedQuest != null;
        if (menuTutorialDue)
        {
            return;
        }
        if (TutorialManager.canActivateTutorial && !TutorialManager.Instance.IsMenuTutorialActive())
        {
            TutorialManager.Instance.StartFirstStage(TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE, CheckOtherMenuTutorials);
        }
    }

    private void CheckOtherMenuTutorials()
    {
        m_bottomContainer.CheckMenuTutorial(MainMenuItemType.MenuPlay);
    }

    /// <summary>
    /// The menus' home stays on the back key.
    /// </summary>
    public override void OnKeyBackPressed()
    {
    }

    /// <summary>
    /// A battle's button (its server id).
    /// </summary>
    public void OnBattlePressed(int battleId)
    {
        ScenarioBattle battle = ScenarioManager.Instance.FindScenarioBattle(battleId);
        if (battle.state == ScenarioState.LOCKED)
        {
            return;
        }
        ScenarioManager.Instance.SelectedBattle = battle;
        if (TutorialManager.Instance.CurrentMenuTutorialStep == TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE)
        {
            TutorialManager.Instance.ValidateStep(TutorialMenuStep.SAGA_TUT_REPEAT_CHOOSE_BATTLE);
        }
        WindowManager.Instance.OpenWindow("sagaConfirmBattleMenu", false, null);
    }
}
