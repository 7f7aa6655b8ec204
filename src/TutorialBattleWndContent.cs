/*
 * Tutorial battle picker window. Opening it switches the game to tutorial mode, clears any earlier
 * scenario and battle selection, lists the battles of the first tutorial scenario and preselects
 * the first one. Start fades to black, runs a stub request and enters the game from its callback;
 * Back returns to the saga battles menu.
 */
using UnityEngine;
using MelmeVio.Data;

public class TutorialBattleWndContent : Gfx2DWindowContent 
{
	public Gfx2DListCtrl battlesCtrl;
    
    void Setup()
    {
        LevelManager.Instance.GameType = CardGameType.TUTORIAL;
        ScenarioManager.Instance.SelectedBattle = null;
        ScenarioManager.Instance.SelectedScenario = null;
        battlesCtrl.Clear();
        var tutorialScenario = ScenarioManager.Instance.FindFirstScenario(Scenario.Type.TUTORIAL);
        foreach (var itemData in tutorialScenario.battles)
            battlesCtrl.AddItem(new TutorialBattleItemData(itemData), false);
        gameObject.GetComponent<Gfx2DRect>().RefreshLayout();

        // Setup has just cleared SelectedBattle; if the rows are TutorialBattleItem, selecting row
        // 0 sets it again.
        battlesCtrl.SelectItem(0, true);
    }

    bool IsSelectionCompleted()
    {
        return ScenarioManager.Instance.SelectedBattle != null;
    }
	

    public void OnStartPress()
    {
        if (IsSelectionCompleted())
        {
            RequestBase request = Util.GetStubRequestWait1Sec();
            // The callback closes all windows, enters the game and lifts the fade started below,
            // before the request is sent.
            request.SetCallbacks(req =>
            {
                WindowManager.Instance.CloseAllWindows();
                LevelManager.Instance.EnterGame();
                UICamera.Instance.fadeToBlack.StartUnfade();
            });           

            UICamera.Instance.fadeToBlack.StartFade();

            RequestManagerPlayer.Instance.MakeRequest(request);
        }
    }
	
    public override void OnOpen()
    {
        Setup();
    }

    public void OnBackBtnPressed()
    {
        WindowManager.Instance.CloseWindow();
        QuestsManager.Instance.mustRequestQuests = true;
		WindowManager.Instance.OpenSagaBattlesMenuAsync();
    }
}
