/*
 * Runs the daily-login window in one of two modes, chosen by the context's hasAgenda flag. In
 * agenda mode the player browses: there is a close button and agenda tabs, and any day can be
 * selected to view its reward. Without an agenda the player must collect today's reward:
 * OnCollectBtnPressed sends a statistic and asks the server to claim, and ClaimRewardSuccessful
 * shows either the box-opening window or a currency popup. SetDailyData must run before
 * SetDaysUntilReset and the day lookups, because it fills dailyLoginList and
 * userDailyLoginSettings. Tutorials are blocked while the window is open and allowed again on the
 * close and finish paths.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeVio.User;
using MelmeVio.Data;
using System.Linq;
using UnityEngine.Events;

public class MenuDailyLoginWndContext : Gfx2DWindowContext
{
    public System.Action onFlowFinished;
    public bool hasAgenda = false;
}

public class MenuDailyLoginWndContent : MenuWindowContent
{
    [Header("Menu Daily Set Reward")]
    public Gfx2DListCtrlLite dailyLoginItemsList;
    public DailyLoginDayDetailsWidget rewardDetails;
    public Gfx2DMesh_Text remainingDaysText;
    /// <summary>
    /// Holds the context's onFlowFinished. It is called when the collect flow ends or fails, but
    /// not when the window is closed by its close button.
    /// </summary>
    private System.Action _onDismmisContext = null;   
    public GameObject closeBtn;

     

    [HideInInspector]
    public MyAgendaTabsContainer myAgenda;

    [Header("My Agenda")]
    public GameObject myAgendaTabPrefab;
    public Gfx2DRect myAgendaHolder;

    private UserDailyLoginSettings userDailyLoginSettings;
    private DailyLoginCollection dailyLoginCollection;
    private List<DailyItem> dailyLoginList;

    MenuDailyLoginWndContext context;


    /// <summary>
    /// Stays -1 in agenda mode or when today's first reward is not a gacha box; a value other than
    /// -1 sends collecting down the box-opening path.
    /// </summary>
    private int gachaBoxId = -1;

    public override void OnOpen()
    {
        base.OnOpen();
        context = GetContext<MenuDailyLoginWndContext>();
        _onDismmisContext = context.onFlowFinished;

        // Blocks tutorials while this window is shown; each exit path sets the flag back to true.
        TutorialManager.canActivateTutorial = false;

        closeBtn.SetActive(context.hasAgenda);
        myAgendaHolder.gameObject.SetActive(context.hasAgenda);
        Rect2D.RefreshLayout(false);

        SetDailyData();
        SetDaysUntilReset();
        
        if(context.hasAgenda)
        {
            SetupMyAgendaTab();
            SetupItemsList();
            // Shows today's reward. In agenda mode it has no collect visuals; without an agenda it
            // shows the collect visuals.
            DailyItem dailyItem = dailyLoginList.Find(x => x.day == userDailyLoginSettings.userDailyLogin.currentDay );
            rewardDetails.Setup(dailyItem, false );
        }
        else
        {
            SetupItemsList();
            DailyItem dailyItem = dailyLoginList.Find(x => x.day == userDailyLoginSettings.userDailyLogin.currentDay );
            rewardDetails.Setup(dailyItem, true );
        }
    }

    private void OnDestroy()
    {
        if(myAgenda != null)
        {
            Util.Destroy(myAgenda);
            myAgenda = null;
        }
    }

    private void SetDailyData()
    {
        userDailyLoginSettings = User.Instance.GetUserDailyLoginSettings;
        dailyLoginCollection = StaticDataManager.Instance.GetDailyLoginTableData;
        dailyLoginList = dailyLoginCollection.GetDailyItemsForSetId(userDailyLoginSettings.userDailyLogin.dailySetId);

        DailyItem dailyItem = dailyLoginList.Find(x => x.day == userDailyLoginSettings.userDailyLogin.currentDay );


        // The box id is only needed for collecting, so it is resolved only without an agenda.
        if(!context.hasAgenda)
        {
            if(dailyItem.rewards[0].type == ServerRewardType.GachaBox)
            {
                GachaBoxElement gachaBox = StaticDataManager.Instance.GetGachaBoxTableData.GetGachaDefinitionForId(dailyItem.rewards[0].referenceId);
                gachaBoxId = gachaBox.id;
            }
        }
    }

    private void SetupItemsList()
    {
        dailyLoginItemsList.Clear();
        UserDailyLoginSettings userDailyLoginSettings = User.Instance.GetUserDailyLoginSettings;
        DailyLoginCollection dailyLoginCollection = StaticDataManager.Instance.GetDailyLoginTableData;
        List<DailyItem> itemList = dailyLoginCollection.GetDailyItemsForSetId(userDailyLoginSettings.userDailyLogin.dailySetId); 
        // Sorted by day so tiles are added in day order.
        itemList = itemList.OrderBy(o=>o.day).ToList();
        DailyLoginItemState state;
        foreach(DailyItem item in itemList)
        {   
            List<ServerReward> rewards = item.rewards;
            // Example with 7 days, currentDay 3 and missedDays 2: days 1 and 2 are TAKEN, day 3 is
            // CURRENT, days 4 and 5 are NOT_TAKEN, and days 6 and 7 are MISSED because they are
            // above 7 - 2 = 5.
            if(item.day < userDailyLoginSettings.userDailyLogin.currentDay)
            {
                state = DailyLoginItemState.TAKEN;
            }
            else if(item.day == userDailyLoginSettings.userDailyLogin.currentDay)
            {
                state = DailyLoginItemState.CURRENT;
            }
            else if(item.day > (itemList.Count - userDailyLoginSettings.userDailyLogin.missedDays))
            {
                state = DailyLoginItemState.MISSED;
            }
            else
            {
                state = DailyLoginItemState.NOT_TAKEN;
            }
            // The tile's icon path is the item's clientId, and its value is the first reward's
            // count.
            dailyLoginItemsList.AddItem(new DailyLoginItemData(item.day, rewards[0].count, item.clientId, state, rewards[0], context.hasAgenda), false);
        }
        dailyLoginItemsList.gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    public void SetupMyAgendaTab()
    {
        // The agenda tab is created at most once per window and destroyed in OnDestroy.
        if (myAgenda == null)
        {
            myAgenda = Instantiate(myAgendaTabPrefab).GetComponent<MyAgendaTabsContainer>();
            myAgenda.gameObject.SetActive(true);
            myAgenda.transform.SetParent(myAgendaHolder.transform);
            myAgenda.Setup(MyAgentaTab.TabType.DAILY_LOGIN);
            myAgenda.Rect2D.RefreshLayout();
        }
    }

    public void SetDaysUntilReset()
    {
        int nbDailySetDays = dailyLoginList.Count;
        // Example: 7 days, 2 missed and current day 3 give 7 - 2 - 3 = 2, shown as "2 Days until
        // reset"; a result of exactly 1 uses the singular.
        int nbDaysUntilReset = nbDailySetDays - userDailyLoginSettings.userDailyLogin.missedDays - userDailyLoginSettings.userDailyLogin.currentDay;
        if(nbDaysUntilReset == 1)
        {
            remainingDaysText.SetText(nbDaysUntilReset.ToString() + " Day until reset");
        }
        else
        {
            remainingDaysText.SetText(nbDaysUntilReset.ToString() + " Days until reset");
        }
    }

    public void OnCollectBtnPressed()
    {
        // Collecting only happens without an agenda. The statistic is sent before the claim
        // request, whatever the claim's result.
        if(!context.hasAgenda)
        {
            DailyItem dailyItem = dailyLoginList.Find(x => x.day == userDailyLoginSettings.userDailyLogin.currentDay );
            Statistics.SendDailyRewardsEvent(userDailyLoginSettings.userDailyLogin.currentDay, dailyItem.rewards[0]);
            User.Instance.ClaimDailyLoginProduct(ClaimRewardSuccessful, ClaimRewardFailed);
        }

    }

    public void ClaimRewardSuccessful(bool bClaim)
    {
        // A false result closes the window and ends the flow without showing any reward.
        if(!bClaim)
        {
            // close dialog and complete ctx
            TutorialManager.canActivateTutorial = true;
            WindowManager.Instance.CloseWindow(true);
            _onDismmisContext();
            return;
        }

        DailyItem dailyItem = dailyLoginList.Find(x => x.day == userDailyLoginSettings.userDailyLogin.currentDay );
        // A box reward closes this window and opens the box window, which calls AfterCollectReward
        // when done.
        if(gachaBoxId != -1)
        {
            TutorialManager.canActivateTutorial = false;
            WindowManager.Instance.CloseWindow(true);
            OpenBoxWndContext context = new OpenBoxWndContext(gachaBoxId,OpenBoxWndContext.Origin.REWARDS,() =>
            {
              AfterCollectReward();
            }, null, -1);
            WindowManager.Instance.OpenWindow("openBoxMenu", false, context);
        }
        else
        {
            // Otherwise every reward of the day goes to the local inventory, and then the popup
            // shows the first reward.
            TutorialManager.canActivateTutorial = false;
            // actually claim the rewards 
            List<Reward> rewards = new List<Reward>();
            foreach(ServerReward sr in dailyItem.rewards)
            {
                rewards.Add((Reward )sr);
            }
            User.Instance.GetInventory.GiveRewards(rewards);

            // open reward menu
            OpenCurrencyRewardPopup(dailyItem);
        }
    }

    public void ClaimRewardFailed()
    {
       WindowManager.Instance.CloseWindow(true);
       _onDismmisContext();
    }


    public void OnCloseBtnPressed()
    {
        TutorialManager.canActivateTutorial = true;
        WindowManager.Instance.CloseWindow(true);
    }

    public void AfterCollectReward()
    {
        TutorialManager.canActivateTutorial = true;
        _onDismmisContext();
    }

    public void OpenCurrencyRewardPopup(DailyItem _item)
    {
        MenuDailyLoginWndContext ctx = GetContext<MenuDailyLoginWndContext>();
        // This window closes before the popup opens. The popup's dismiss then finishes the flow
        // through AfterCollectReward.
        WindowManager.Instance.CloseWindow(true);

        MenuCurrencyRewardCardDetailsWndContext context = new MenuCurrencyRewardCardDetailsWndContext();
        context.reward = (Reward)_item.rewards[0];
        context.onDismiss = AfterCollectReward;
        WindowManager.Instance.OpenWindow("currencyRewardCardDetailsMenu", false, context);
    }

    public override void OnKeyBackPressed()
    {
        // Without an agenda the back key is ignored, so the window can only be left through
        // collecting.
        if(context.hasAgenda == false)
            return;
        TutorialManager.canActivateTutorial = true;
        WindowManager.Instance.CloseWindow(true);
    }

    /// <summary>
    /// Shows the pressed day's reward without collect visuals, then clears every tile's frame.
    /// DailyLoginItem.OnItemPressed turns its own frame back on after this returns.
    /// </summary>
    public void OnDailyItemPressed(int dayNb)
    {
        DailyItem dailyItem = dailyLoginList.Find(x => x.day == dayNb );
        rewardDetails.Setup(dailyItem, false );

        foreach(DailyLoginItem item in dailyLoginItemsList.itemList)
        {
            item.SetDisplayFrameDisabled();
        }
    }
}
