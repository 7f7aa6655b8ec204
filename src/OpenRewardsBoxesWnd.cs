/*
 * Opens, one after another, every box found in a list of rewards and then leaves the reward flow.
 * OnOpen queues the box rewards in list order; each is shown in the openBoxMenu window, whose
 * close callback opens the next box or, when none remain, calls CloseOpenBoxesWindow. That method
 * either reopens this window for further visible rewards held by LevelManager or exits the game to
 * the next screen.
 */
using System.Collections.Generic;
using MelmeVio.Data;

public class OpenRewardsBoxesWndContext : Gfx2DWindowContext
{
    public List<Reward> rewardsList;
}

public class OpenRewardsBoxesWndContent : MenuWindowContent
{
    /// <summary>
    /// Boxes not yet shown, taken from the front so they open in the order received.
    /// </summary>
    private List<Reward> currentBoxesList;
    private Reward currentBox;

    public override void OnOpen()
    {
        base.OnOpen();
        List<Reward> rewardsList = GetContext<OpenRewardsBoxesWndContext>().rewardsList;
        if (currentBoxesList == null)
            currentBoxesList = new List<Reward>();

        currentBoxesList.Clear();
        foreach (Reward r in rewardsList)
        {
            if (r.isBox)
                currentBoxesList.Add(r);
        }

        if (currentBoxesList != null && currentBoxesList.Count > 0)
        {
            OpenNextBox();
        }
        else
        {
            CloseOpenBoxesWindow();
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    private void OpenNextBox()
    {
        if (currentBoxesList != null && currentBoxesList.Count > 0)
        {
            currentBox = currentBoxesList[0];
            currentBoxesList.RemoveAt(0);

            MakeRequestOpenBox();
        }
    }

    /// <summary>
    /// When LevelManager still holds visible rewards, this window is replaced by a fresh one for
    /// the next dequeued batch, and true stops the exit path.
    /// </summary>
    private bool CheckVisibleRewards()
    {
        if (LevelManager.Instance.HasVisibleRewards())
        {
            WindowManager.Instance.CloseWindow();

            LevelManager.RewardPresentData rewardPresentationData = LevelManager.Instance.DequeueRewards();
            WindowManager.Instance.OpenWindow("openRewardsBoxesMenu", true,
                new OpenRewardsBoxesWndContext() { rewardsList = rewardPresentationData != null ? rewardPresentationData.rewards : null }); //open rewards again

            return true;
        }

        return false;
    }

    /// <summary>
    /// Without the server part: open the saga battles menu and request quests again. With it and a
    /// tutorial left: start that tutorial battle and enter the game once the request completes.
    /// Otherwise return to the menu after rewards and clear the selected battle.
    /// </summary>
    private void CloseOpenBoxesWindow()
    {
        if (CheckVisibleRewards())
            return;

        //We neeed this to make sure the rewarddata is cleaned
        WindowManager.Instance.CloseWindow();

        // Tutorials always start in ExploreCompleted state so QuestsManager.ExplorationTutorialCompleted is always true
        if (!SystemSettings.EnableServerPart)
        {
            LevelManager.Instance.ExitGame();

            QuestsManager.Instance.mustRequestQuests = true;
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
        else
        if (SystemSettings.EnableServerPart && !TutorialManager.Instance.IsTutorialCompleted())
        {
            LevelManager.Instance.ExitGame();
            ScenarioManager.Instance.SelectedBattle = TutorialManager.Instance.GetFirstUncompletedTutorial();
            LevelManager.MakeRequestStartBattle(() =>
            {
                WindowManager.Instance.CloseAllWindows();
                LevelManager.Instance.EnterGame();
            });
        }
        else
        {
            LevelManager.Instance.ExitGame();
            LevelManager.Instance.GoToMenuAfterRewards(false);
            ScenarioManager.Instance.SelectedBattle = null;
        }
    }

    private void MakeRequestOpenBox()
    {
        if (currentBox.isBox)
        {
            // Tutorials are blocked before the box window opens, and its OnClose lifts the block.
            // When that window closes, its callback opens the next box, or runs CloseOpenBoxesWindow when none remain.
            TutorialManager.canActivateTutorial = false;
            WindowManager.Instance.OpenWindow("openBoxMenu", false, new OpenBoxWndContext(currentBox.referenceId, OpenBoxWndContext.Origin.REWARDS,
                delegate
                {
                    if (currentBoxesList != null && currentBoxesList.Count > 0)
                        OpenNextBox();
                    else
                        CloseOpenBoxesWindow();
                }));
        }
    }
}
