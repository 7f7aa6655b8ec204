using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using MelmeVio.Data;
using MelmeVio.DataRepresentation;

// Quest manager last detected quest is the one that is completed!
public class QuestCompletedWndContent : Gfx2DWindowContent
{
    /// <summary>
    /// Window that shows the quest QuestsManager reports as completed. Closing it through CloseMenu
    /// removes that quest and grants its rewards.
    /// </summary>
    public GameObject questItemPrefab;
    public GameObject questItemContainer;
    public GameObject questItemBackground;
    public float templateItemSizeFactor;
    
    private GameObject questItemClone = null;
    
    #region WindowContent methods
    public override void OnOpen()
    {
        base.OnOpen();

        // Create prefab and fill it with all the information
        questItemClone = Instantiate(questItemPrefab);
        questItemClone.SetActive(true);
   
        questItemClone.transform.SetParent(questItemContainer.transform);

        // The clone is sized as templateItemSizeFactor times the background size. For example, 0.9
        // on a 500x200 background gives 450x180.
        questItemClone.GetComponent<Gfx2DRect>().size = questItemBackground.GetComponent<Gfx2DRect>().size * templateItemSizeFactor;
        questItemClone.GetComponent<Gfx2DRect>().position = questItemBackground.GetComponent<Gfx2DRect>().position;

        questItemClone.GetComponent<Gfx2DRect>().RefreshLayout();

        MenuQuestsItem questItem = questItemClone.GetComponent<MenuQuestsItem>();

        // SetItem runs after the rect has been sized so that the row lays out its parts at the
        // final size.
        questItem.SetItem(new MenuQuestsItemItemData(QuestsManager.Instance.GetCompletedQuest, MenuQuestsItem.QuestItemView.Quest_Completed_View));
        
        base.gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    public override void OnOpenComplete()
    {
        base.OnOpenComplete();
    }

    public override void OnClose()
    {
        base.OnClose();
        // The clone is destroyed on close, so each OnOpen builds a fresh one.
        Util.Destroy(questItemClone);
    }
    #endregion

    /// <summary>
    /// Triggered on button press!
    /// </summary>
    public void CloseMenu()
    {
        // The quest is read back from the row's data rather than from QuestsManager again. This way
        // the quest that was shown is the one that gets removed and rewarded.
        MenuQuestsItem questItem = questItemClone.GetComponent<MenuQuestsItem>();
        MenuQuestsItemItemData questItemData = questItem.data as MenuQuestsItemItemData;

        ActiveQuest activeQuest = questItemData.quest;
        
        // Remove from quest manager!
        QuestsManager.Instance.Remove(activeQuest);
        
        // Give reward to player!
        MelmeVio.User.User.Instance.GetInventory.GiveRewards(activeQuest.data.rewards);
        
        // The window below resumes, so its side bar shows the rewards.
        WindowManager.Instance.CloseWindow(true);
        
        // While QuestsManager reports another completed quest, "questCompleted" is reopened to
        // show it.
        if (QuestsManager.Instance.GetCompletedQuest != null)
            WindowManager.Instance.OpenWindow("questCompleted", true, null);
    }
}
