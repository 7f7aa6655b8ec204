/*
 * Fills one list row from a MenuQuestsItemItemData. The chosen view decides which parts of the row
 * are active, and only the active parts then get the quest's title, description and progress. The
 * quest's first reward is shown as a card or product prefab instance under the reward holder. A
 * count label appears when more than one is given. The row keeps that instance between calls so it
 * can be swapped out when the row is reused.
 */
using System;
using UnityEngine;
using MelmeVio.DataRepresentation;
using MelmeVio.User;

public class MenuQuestsItem : Gfx2DListItem
{
    #region Properties
    public enum QuestItemView
    {
        No_Quest_View,
        Quest_Completed_View,
        Quest_List_View
    }
    
    private QuestItemView currentView;

    public GameObject QuestItemContent;
    public GameObject TopBarPart;
    public GameObject QuestTitlePart;
    public GameObject QuestDescPart;
    public UIProgressBar QuestProgressPart;
    public GameObject cardFullItemPrefab;
    public GameObject rewardItemHolder;
    public Gfx2DMesh_Text rewardItemCount;
    public GameObject noQuestView;
    private GameObject currentReward;
    
    /// <summary>
    /// Has a setter only. Setting it switches the row's parts for the given view and then refreshes
    /// the row layout. Both quest views switch the title part off, so SetItem leaves the title text
    /// alone in either of them.
    /// </summary>
    private QuestItemView CurrentView
    {
        set
        {
            currentView = value;
            switch (currentView)
            {
                case QuestItemView.No_Quest_View:
                    QuestItemContent.SetActive(false);
                    TopBarPart.SetActive(false);
                    noQuestView.SetActive(true);
                    break;
                    
                case QuestItemView.Quest_Completed_View:
                    noQuestView.SetActive(false);
                    QuestItemContent.SetActive(true);
                    TopBarPart.SetActive(true);
                    QuestTitlePart.SetActive(false);
                    QuestDescPart.SetActive(true);
                    QuestProgressPart.gameObject.SetActive(false);
                    break;

                case QuestItemView.Quest_List_View:
                    noQuestView.SetActive(false);
                    QuestItemContent.SetActive(true);
                    TopBarPart.SetActive(false);
                    QuestTitlePart.SetActive(false);
                    QuestDescPart.SetActive(true);
                    QuestProgressPart.gameObject.SetActive(true);
                    break;
            }
            gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
        }
    }
    #endregion
    
    /// <summary>
    /// The data passed in must be a MenuQuestsItemItemData. The view is applied before the
    /// null-quest check, so a row with no quest still switches view, for example to No_Quest_View,
    /// and its other content stays as it was.
    /// </summary>
    public override void SetItem(Gfx2DListItemData data)
    {
        base.SetItem(data);
        MenuQuestsItemItemData questItemData = data as MenuQuestsItemItemData;

        // Has to come before the text updates, because they test activeInHierarchy, which this
        // call changes.
        CurrentView = questItemData.qView;

        if (questItemData.quest == null)
            return;
    
        // Update Title if needed
        if (QuestTitlePart.activeInHierarchy)
            QuestTitlePart.GetComponentInChildren<Gfx2DMesh_Text>().SetText(questItemData.quest.data.questTitle);

        // Update Description if needed
        if (QuestDescPart.activeInHierarchy)
            QuestDescPart.GetComponentInChildren<Gfx2DMesh_Text>().SetText(questItemData.quest.data.questDescription);
    
        // Update Progress Bar if needed
        if (QuestProgressPart.gameObject.activeInHierarchy)
        {
            // Incremental quests use a fixed 0 to 100 range, so quest.progress is read on that
            // scale; a progress of 40 fills 40 of 100.
            if (questItemData.quest.data.questType == QuestsAssetsRepresentation.QuestType.Incremental)
            {
                QuestProgressPart.minValue = 0;
                QuestProgressPart.maxValue = 100;
                QuestProgressPart.SetValue(questItemData.quest.progress);
            }
            else
            {
                // Disable progress bar for non-incremental quests!
                QuestProgressPart.gameObject.SetActive(false);
            }
        }
        
        // Quest rewards
        
        // Check if there are any rewards!
        Util.Assert(questItemData.quest.data.rewards.Count > 0);

        // Get first reward!
        Reward firstReward = questItemData.quest.data.rewards[0];

        // Each call to SetItem instantiates a new reward child under rewardItemHolder after
        // removing the one made by the previous call, so a reused row shows one reward.
        if (currentReward != null)
        {
            // Destroy only takes effect at the end of the frame. Detaching first takes the old
            // instance out from under the holder before the layout refreshes below.
            currentReward.transform.SetParent(null);
            UnityEngine.Object.Destroy(currentReward);
            currentReward = null;
        }
        // Only card and product rewards get an instance. For any other reward type the holder
        // stays empty, and the count label is still handled below.
        if (firstReward.obj is CardAsset)
        {
            CardAsset _cardAsset = firstReward.obj as CardAsset;

            // Instantiate Card Item to parent
            CardFullItem cardFullItem = UnityEngine.Object.Instantiate(cardFullItemPrefab).GetComponent<CardFullItem>();
            cardFullItem.gameObject.SetActive(true);
            cardFullItem.SetItem(new CardFullItemData(_cardAsset, EntityListItemData.OwnerType.REWARDS_TUTORIAL));
            
            cardFullItem.transform.SetParent(rewardItemHolder.transform);
            currentReward = cardFullItem.gameObject;
            
            Gfx2DRect holderRect = rewardItemHolder.GetComponent<Gfx2DRect>();
            
            Gfx2DRect cardRect = cardFullItem.GetComponent<Gfx2DRect>();
            // Fits the card to the holder's position and size before both layouts are refreshed.
            cardRect.position = holderRect.position;
            cardRect.size = holderRect.size;
            
            cardFullItem.GetComponent<Gfx2DRect>().RefreshLayout();
            
            rewardItemHolder.GetComponent<Gfx2DRect>().RefreshLayout();
        }
        else if (firstReward.obj is ProductAsset)
        {
            ProductAsset productAsset = firstReward.obj as ProductAsset;
            // A product without a uiPrefab leaves the holder empty. Unlike the card, a product
            // instance keeps its own size and position.
            if (productAsset.uiPrefab != null)
            {
                GameObject ent = UnityEngine.Object.Instantiate(productAsset.uiPrefab);
                
                ent.transform.SetParent(rewardItemHolder.transform);
                currentReward = ent;

                rewardItemHolder.GetComponent<Gfx2DRect>().RefreshLayout();
            }
        }

        // Calculate reward count.
        rewardItemCount.gameObject.SetActive(false);
        // The label shows only for counts above 1: a count of 3 shows "3", and a count of 1 or 0
        // leaves the label hidden.
        if (firstReward.count > 1)
        {
            rewardItemCount.gameObject.SetActive(true);
            rewardItemCount.SetText(firstReward.count.ToString());
        }

        gameObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    public void OnRefreshQuest()
    {
        
    }
}
