using System.Collections.Generic;
using UnityEngine;
using MelmeVio.DataRepresentation;
using MelmeVio.User;

/// <summary>
/// Scene singleton for the player's quests. Setting mustRequestQuests fetches them again; each
/// completed quest is then shown in the "questCompleted" window, whose closing claims it.
/// </summary>
public class QuestsManager : GenericComponent, IManager
{
    private static QuestsManager ms_instance;
    public static QuestsManager Instance { get { return ms_instance; } }

    [System.NonSerialized]
    public bool mustRequestQuests;
    [System.NonSerialized]
    public bool questsReceived;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        if (ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
    }

    public void OnPostInit()
    {
    }

    void Update()
    {
        if (mustRequestQuests && User.Instance != null && SystemSettings.EnableServerPart)
        {
            mustRequestQuests = false;
            User.Instance.GetUserQuests(OnQuestsReceived, null);
        }
    }

    private List<ActiveQuest> Quests { get { return User.Instance.GetUserQuestsCollection.quests; } }

    private void OnQuestsReceived()
    {
        if (GetCompletedQuest != null)
        {
            WindowManager.Instance.OpenWindow("questCompleted", true, null);
        }
    }

    /// The first completed quest not yet claimed, or null.
    public ActiveQuest GetCompletedQuest
    {
        get { return Quests.Find(q => q.status == QuestStatus.COMPLETED); }
    }

    /// <summary>
    /// Claims the quest on the server and drops it from the list.
    /// </summary>
    public void Remove(ActiveQuest quest)
    {
        quest.status = QuestStatus.CLAIMED;
        Quests.Remove(quest);
        User.Instance.ClaimQuest(quest.id, null);
    }
}
