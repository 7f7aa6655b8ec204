/*
 * Runs the post-battle win screen. On open it pauses the battle, shows the player's avatar and, if
 * the end-battle request is still running, waits for it before showing the level section. With the
 * server part enabled, that section shows level, attributes and an XP bar, which a coroutine
 * animates from the XP before the battle to the user's current XP; isAnimating blocks dismissal
 * until shortly after the bar finishes. Dismissal then follows a fixed chain: level unlock, battle
 * unlock, reward boxes, next tutorial battle or saga menu.
 */
using System.Collections;
using UnityEngine;
using MelmeVio.Data;
using MelmeVio.User;
using MelmeVio.UI;

public class WinMenuWndContent : MenuWindowContent
{
    [Header("Win Menu Specific")]
    public Gfx2DRect portraitRectHolder;

	public WinAttributesWidget winAttWidget;
    public Gfx2DRect levelBar;
    public Gfx2DMesh_Text levelText;
    public XpBar levelProgress;
   
    public Gfx2DRect levelUpRect;

    public Gfx2DRect xpProgressCount;
    public Gfx2DMesh_Text xpCurrentAmount;
    public Gfx2DMesh_Text xpDeltaAmount;
    public Gfx2DMesh_Text xpTotalAmount;


    public GameObject fullEnergyText;
    public GameObject winIdleFX;
    public GameObject touchArea;
    public GameObject tapToContinue;
    /// <summary>
    /// Share of the current level's XP span added per animation step; at 0.025 a level takes about
    /// 40 steps.
    /// </summary>
    public float speedFactor = 0.025f;
    /// <summary>
    /// Delay between animation steps; each step still waits at least one frame.
    /// </summary>
    public float timeBetweenStepsUpdate = 0.01f;

    private bool isAnimating;
    CardGameType gameType;
       
    public void OnOk()
    {
        // Tutorial games return to the tutorial battle list, all others to the saga menu; the game
        // is exited after the next window is requested.
        if (gameType == CardGameType.TUTORIAL)
        {
            WindowManager.Instance.OpenWindow("tutorialBattlesMenu", true);
        }
        else
        {
            QuestsManager.Instance.mustRequestQuests = true;
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
        LevelManager.Instance.ExitGame();
    }
	
    public override void OnOpen()
    {
        base.OnOpen();
        winIdleFX.SetActive(false);
        levelBar.gameObject.SetActive(false);
        touchArea.SetActive(false);
        tapToContinue.gameObject.SetActive(false);

        gameType = CardGameLogic.Instance.GameType;
        GameObject portraitSmall = User.Instance.AvatarProduct.uiPrefabSmall;
        if (portraitSmall != null)
        {
            // Any earlier portrait instance is cleared before the avatar's small prefab is added.
            portraitRectHolder.transform.Clear();
            GameObject menuPortraitObj = Util.Instantiate(portraitSmall);
            menuPortraitObj.SetActive(true);
            menuPortraitObj.transform.SetParent(portraitRectHolder.transform);
        }        

        CardGameLogic.Instance.OnPause();
        TutorialManager.Instance.OnEndBattle();

        // While the end-battle request is still running, ShowLevelSection is deferred until
        // endBattleRequestFinished fires.
        if (LevelManager.Instance.RequestInProgress)
        {
            LevelManager.endBattleRequestFinished.AddListener(ShowLevelSection);
        }
        else
        {
            ShowLevelSection();
        }
    }

	public override void OnOpenComplete()
	{
		base.OnOpenComplete ();
		Rect2D.RefreshLayout ();
		Onboarding.SetTargetScenario (ScenarioManager.Instance.SelectedBattle);
		Onboarding.SendEventStartOnboardingWinScreen (ScenarioManager.Instance.SelectedBattle);
	}

    public override void OnClose()
    {
        LevelManager.Instance.IsLevelUp = false;
        LevelManager.Instance.IsFirstBattleWin = false;
		// Removing every listener also drops the ShowLevelSection hook from OnOpen if the request
		// never finished.
		LevelManager.endBattleRequestFinished.RemoveAllListeners();
        base.OnClose();
    }

    public override void OnKeyBackPressed()
    {
        OnDismiss();
    }

    public void OnDismiss()
    {
        // The idle effect is hidden even when the dismissal is ignored.
        winIdleFX.SetActive(false);
        // Taps are ignored until AnimateXp clears isAnimating, one second after the bar reaches
        // its final value.
        if (isAnimating)
        {
            return;
        }

		Onboarding.SendEventEndOnboardingWinScreen (ScenarioManager.Instance.SelectedBattle);

        if (ScenarioManager.Instance.SelectedBattle == null)
        {
            LevelManager.Instance.ExitGame();
            QuestsManager.Instance.mustRequestQuests = true;
            WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
        else
        {
            // If either TryShow call returns true, this dismissal ends there.
            if (BattleRewardCardUnlockWndContent.TryShowLevelUnlock())
            {
                return;
            }

            if (BattleRewardCardUnlockWndContent.TryShowBattleUnlock())
            {
                return;
            }

            if (LevelManager.Instance.HasVisibleRewards())
            {
                var rewardsList = LevelManager.Instance.DequeueRewards();
                // DequeueRewards may return null, and the rewards window then gets a null list.
                WindowManager.Instance.OpenWindow("openRewardsBoxesMenu", true, new OpenRewardsBoxesWndContext() { rewardsList = rewardsList != null ? rewardsList.rewards : null });
            }
            else if (SystemSettings.EnableServerPart)
            {
                //check if we have uncompleted tutorial battles
                if (!TutorialManager.Instance.IsTutorialCompleted())
                {
                    //if so enter to next uncompleted tutorial battle
                    LevelManager.Instance.ExitGame();
                    // Visibility is read before SelectedBattle is replaced by the next uncompleted
                    // tutorial, which may be null.
                    bool hiddenCurrentTutorialBattle = !ScenarioManager.Instance.SelectedBattle.isTutorialBattleVisibleInSaga;
                    ScenarioManager.Instance.SelectedBattle = TutorialManager.Instance.GetFirstUncompletedTutorial();
                    bool visibleNextTutorialBattle = ScenarioManager.Instance.SelectedBattle != null && ScenarioManager.Instance.SelectedBattle.isTutorialBattleVisibleInSaga;
                    // TutorialCompleted is sent when moving from a hidden tutorial battle to one
                    // visible in the saga.
                    if(hiddenCurrentTutorialBattle && visibleNextTutorialBattle)
                    {
                        Statistics.SendEventAdjust(Statistics.AdjustEventType.TutorialCompleted);
                    }
                    // The start-battle request's callback closes all windows and enters the next
                    // tutorial battle.
                    LevelManager.MakeRequestStartBattle(() =>
                    {
                        WindowManager.Instance.CloseAllWindows();
                        LevelManager.Instance.EnterGame();
                    });
                }
                else
                {
                    //back to saga menu
                    LevelManager.Instance.GoToMenuAfterRewards(true);
                }
            }
            else
            {
                QuestsManager.Instance.mustRequestQuests = true;
                WindowManager.Instance.OpenSagaBattlesMenuAsync();
                LevelManager.Instance.ExitGame();
            }
        }
    }

    public void ShowLevelSection()
    {
        touchArea.SetActive(true);
        // The level bar is only shown when a scenario is selected; the XP animation runs either
        // way.
        bool bLevelBar = ScenarioManager.Instance.SelectedScenario != null;

        xpProgressCount.gameObject.SetActive(false);

        if (SystemSettings.EnableServerPart)
        {
            levelBar.gameObject.SetActive(bLevelBar);
            {
                levelText.SetText(User.Instance.Level.ToString());
                levelProgress.currentXp = User.Instance.LevelProgress;
                levelUpRect.gameObject.SetActive(false);
            }

            if (winAttWidget != null)
            {
                var battle = ScenarioManager.Instance.SelectedBattle;
                // Energy text and attributes show for any non-tutorial battle and for tutorial
                // battles visible in the saga, and stay hidden when no battle is selected.
                fullEnergyText.gameObject.SetActive(battle != null && (battle.scenario.type != Scenario.Type.TUTORIAL || battle.isTutorialBattleVisibleInSaga));
                winAttWidget.gameObject.SetActive(battle != null && (battle.scenario.type != Scenario.Type.TUTORIAL || battle.isTutorialBattleVisibleInSaga));
                {
                    if (winAttWidget.gameObject.activeInHierarchy)
                    {
                        // The attributes come from Player1's first character.
                        winAttWidget.SetupWithCharacter(CardGameLogic.Instance.Player1.characters[0], LevelManager.Instance.IsLevelUp);
                    }
                }
            }

            StartCoroutine(AnimateXp());
        }
        else
        {
            if (winAttWidget != null)
            {
                winAttWidget.gameObject.SetActive(false);
            }
  
            levelBar.gameObject.SetActive(false);
            levelProgress.gameObject.SetActive(false);
            levelUpRect.gameObject.SetActive(false);
        }
    }
    #region Animation
    /// <summary>
    /// 0 for level 1, which has no row; -1 for a level past the maximum.
    /// </summary>
    int GetXpForLevel(int level)
    {
        return level < 2 ? 0 : StaticDataManager.Instance.GetXpLevelsTableData.GetXpForLevel(level);
    }

    int GetLevelForXp(int xp)
    {
        return StaticDataManager.Instance.GetXpLevelsTableData.GetLevelForXp(xp);
    }


    /// <summary>
    /// Fills the XP counters for a final XP value: XP gained since before the battle, progress
    /// within the current level, and the level's span. At the maximum level the XP itself replaces
    /// the span.
    /// </summary>
    void SetXPLevel(int xp)
    {
        int level = GetLevelForXp(xp);
        int curLevelXp = GetXpForLevel(level);
        int nextLevelXp = GetXpForLevel(level + 1);

        xpDeltaAmount.SetText("+" + (xp - LevelManager.Instance.xpBeforeEndBattle));
        xpCurrentAmount.SetText((xp - curLevelXp).ToString());
        xpTotalAmount.SetText("/" + (nextLevelXp == -1 ? xp : nextLevelXp - curLevelXp));
    }
    /// <summary>
    /// Share of the current level completed. Example: the level starts at 100 XP and the next at
    /// 300, so 200 XP gives (200-100)/200 = 0.5. Past the maximum level the bar is full.
    /// </summary>
    float GetProgression(int xp)
    {
        int level = GetLevelForXp(xp);
        int curLevelXp = GetXpForLevel(level);
        int nextLevelXp = GetXpForLevel(level + 1);
        return nextLevelXp == -1 ? 1.0f : (xp - curLevelXp) / (float)(nextLevelXp - curLevelXp);
    }

    IEnumerator AnimateXp()
    {
        isAnimating = true;
        int startXp = LevelManager.Instance.xpBeforeEndBattle;
        int startLevel = GetLevelForXp(startXp);
        int endXp = User.Instance.XP;
        int endLevel = User.Instance.Level;

        levelText.SetText(startLevel.ToString());
        levelProgress.currentXp = GetProgression(startXp);

        double startTime = TimeManager.UtcTime;

        // Each pass adds a fixed share of the current level's span, so the bar moves at the same
        // visual speed on every level; at the maximum level the rest is added in one step.
        // Example: a span of 200 with speedFactor 0.025 adds 5 XP per step.
        int xp = startXp;
        while (xp < endXp)
        {
            int level = GetLevelForXp(xp);
            int xpLevelCurrent = GetXpForLevel(level);
            int xpLevelNext = GetXpForLevel(level + 1);

            xp += xpLevelNext == -1 ? endXp - xp : (int)((xpLevelNext - xpLevelCurrent) * speedFactor);
            xp = Mathf.Min(xp, endXp);

            // level is read before the step is added, so the label trails a level boundary by one
            // step; the final level is set after the loop.
            if (startLevel != level)
            {
                startLevel = level;
                levelText.SetText(level.ToString());
            }

            levelProgress.currentXp = GetProgression(xp);
            yield return new WaitForSeconds(timeBetweenStepsUpdate);
        }
        tapToContinue.gameObject.SetActive(true);
        levelText.SetText(endLevel.ToString());
        levelProgress.currentXp = GetProgression(endXp);
        xpProgressCount.gameObject.SetActive(true);
        SetXPLevel(endXp);
        // The level-up marker follows LevelManager's flag, not the level computed here.
        bool bLevelUp = LevelManager.Instance.IsLevelUp;
        levelUpRect.gameObject.SetActive(bLevelUp);
        // isAnimating stays set for another second after the bar settles. The attribute effects
        // start 0.3 seconds after dismissal is allowed.
        yield return new WaitForSeconds(1.0f);
        isAnimating = false;
        yield return new WaitForSeconds(0.3f);
        winAttWidget.PlayAttributeLevelUpAnimation();
    }
    #endregion
}
