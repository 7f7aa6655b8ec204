/*
 * Shows the cards unlocked by a level-up or by a first battle win. It places one copy of the card
 * prefab in each slot, in order, and hides the unused slots. The static TryShow methods check the
 * unlock tables and open this window with a context built by BattleRewardCardUnlockWndContext.
 * Only the level context sets nextUnlock, and the window uses it to tell the two cases apart.
 * Tapping to continue closes the window and walks a chain: a battle unlock after a level unlock,
 * then queued reward boxes, then a return to the tutorial battle, the menu or the saga battles
 * list.
 */
using UnityEngine;
using UnityEngine.Events;
using MelmeVio.Data;
using MelmeVio.User;

public class BattleRewardCardUnlockWndContent : MenuWindowContent
{
	[Header("Card Unlocks Menu")]
	public Gfx2DMesh_Text title;
	public Gfx2DMesh_Text btnText;
	public MeshRenderer[] nextLvlElems;
	public GameObject[] elems;
	public CardFullWithUIDetailsItem cardPrefab;

	private CardFullWithUIDetailsItem[] createdElems;

	const bool HIDE_NEXT_LEVEL_UNLOCK = true;

	public override void OnOpen()
	{
		base.OnOpen();

		// Slots are filled in order, and each card is parented to elems[i], so context.unlocked
		// must hold no more entries than elems.
		createdElems = new CardFullWithUIDetailsItem[elems.Length];
		var context = GetContext<BattleRewardCardUnlockWndContext>();

		int i = 0;
		foreach (CardFullItemData itemData in context.unlocked)
		{
			createdElems[i] = Instantiate<CardFullWithUIDetailsItem>(cardPrefab, elems[i].transform);
			createdElems[i].gameObject.SetActive(true);
			createdElems[i].SetItem(itemData);
			++i;
		}

		// i carries on from the card count, so with 2 cards and 4 slots, slots 2 and 3 are hidden.
		for (; i < elems.Length; ++i)
		{
			elems[i].SetActive(false);
		}

		// The parent layout is refreshed after slots are hidden so it is recomputed for the new
		// set of active slots; elems[0] must carry a Gfx2DRect.
		elems[0].GetComponent<Gfx2DRect>().parentElement.RefreshLayout();

		if (context.nextUnlock != null)
		{
			// In a level context, level 5 gives the title LEVEL 5 and the button LEVEL 6 UNLOCK. A
			// battle context has no nextUnlock and shows the selected battle's name instead.
			title.SetText("LEVEL " + context.level);
			btnText.SetText(string.Format("LEVEL {0} UNLOCK", (context.level + 1).ToString()));
		}
		else
		{
			title.SetText(ScenarioManager.Instance.SelectedBattle.name.ToUpper());
		}

		foreach (MeshRenderer elem in nextLvlElems)
		{
			elem.enabled = false;
		}

		// A battle context leaves level at 0, so its label reads Level 0 Card Unlock.
		Onboarding.SendEventStartOnboardingBattle(2, "Level " + GetContext<BattleRewardCardUnlockWndContext>().level.ToString() + " Card Unlock", false); 
	}

	public override void OnClose()
	{
		base.OnClose();

		Onboarding.SendEventEndOnboardingBattle(2, "Level " + GetContext<BattleRewardCardUnlockWndContext>().level.ToString() + " Card Unlock", false); 
	}

    public override void OnKeyBackPressed()
    {
        if (WindowManager.Instance.IsWindowIdFirst("battleRewardCardUnlockMenu"))
            OnTapToContinue();
        else
            WindowManager.Instance.CloseWindow(true);
    }

    public void OnTapToContinue()
    {
        WindowManager.Instance.CloseWindow(true);

		// Only a level context has nextUnlock, so a level unlock can be followed by the battle
		// unlock. The battle window's own context has none, so continuing from it falls through to
		// rewards.
		if (GetContext<BattleRewardCardUnlockWndContext>().nextUnlock != null && TryShowBattleUnlock())
		{
			return;
		}
        else if (LevelManager.Instance.HasVisibleRewards())
        {
            var rewards = LevelManager.Instance.DequeueRewards();
            // A null result from DequeueRewards passes a null rewardsList.
            WindowManager.Instance.OpenWindow("openRewardsBoxesMenu", true, new OpenRewardsBoxesWndContext() { rewardsList = rewards != null ? rewards.rewards : null });
        }
        else
        {
            //Needed in case we come from open rewards box popup
            if (SystemSettings.EnableServerPart)
            {
                if (!TutorialManager.Instance.IsTutorialCompleted())
                {
                    LevelManager.Instance.ExitGame();

                    // The tutorial battle is selected before the start request is made. The
                    // windows are closed and the game entered only when the request's callback
                    // runs.
                    ScenarioManager.Instance.SelectedBattle = TutorialManager.Instance.GetFirstUncompletedTutorial();
                    LevelManager.MakeRequestStartBattle(() =>
                    {
                        WindowManager.Instance.CloseAllWindows();
                        LevelManager.Instance.EnterGame();
                    });
                }
                else
                {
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

    public void OnNextLevel()
    {
		// The next-level window gets level + 1 and the same nextUnlock array that this context
		// holds.
		WindowManager.Instance.OpenWindow("nextLevelUnlocksMenu", false, new BattleRewardNextCardUnlockWndContext() { nextLevel = GetContext<BattleRewardCardUnlockWndContext>().level + 1, nextUnlock = GetContext<BattleRewardCardUnlockWndContext>().nextUnlock });
    }

	public static bool TryShowLevelUnlock()
	{
		// Returns whether the window was opened, so callers can move on to another step when it
		// was not.
		bool showUnlock = LevelManager.Instance.IsLevelUp && StaticDataManager.Instance.GetCardsUnlockDefinitionTableData.HasUnlockForLevel(User.Instance.Level);

		if (showUnlock)
		{
            WindowManager.Instance.OpenWindow("battleRewardCardUnlockMenu", true, BattleRewardCardUnlockWndContext.MakeContextForLevel(User.Instance.Level));
		}

		return showUnlock;
	}

    public static bool TryShowBattleUnlock()
    {
        bool showUnlock = LevelManager.Instance.IsFirstBattleWin && StaticDataManager.Instance.GetCardsUnlockDefinitionTableData.HasUnlockForBattle(ScenarioManager.Instance.SelectedBattle.id);

        if (showUnlock)
        {
            WindowManager.Instance.OpenWindow("battleRewardCardUnlockMenu", true, BattleRewardCardUnlockWndContext.MakeContextForBattle(ScenarioManager.Instance.SelectedBattle.id));
        }

        return showUnlock;
    }
}
