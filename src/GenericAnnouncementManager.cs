/*
 * Fetches announcements from the server and shows the unseen ones one popup at a time.
 * CheckAnnouncements stores a completion callback and, when HasAnnouncements is set (OnInit sets
 * it from SystemSettings.EnableServerPart), sends one GET request. The success handler parses the
 * returned JSON array into AnnouncementContent entries and calls ShowAnnouncements, which takes
 * entries off the front. Seen ids live in seenIds and are persisted in
 * LocalSettings.AnnouncementsSeen as a ';'-separated string, loaded in OnInit and appended to by
 * Save. Each popup's close action is ShowAnnouncements itself, so the chain advances as the user
 * dismisses each popup, and the stored callback runs once the list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class AnnouncementContent
{
    public int id;
    public string title;
    public string text;
}

/// <summary>
/// JsonUtility cannot parse a top-level JSON array, so the response is wrapped in an object whose
/// "collection" key matches this field.
/// </summary>
[System.Serializable]
public class AnnouncementCollectionEnvelope
{
    public List<AnnouncementContent> collection = new List<AnnouncementContent>();
}

public class GenericAnnouncementManager : GenericComponent, IManager
{
    private static GenericAnnouncementManager ms_instance;

    /// <summary>
    /// Blocks a second request while one is in flight; it is cleared when a request is sent and
    /// restored by both the success and the error callback.
    /// </summary>
    private bool canMakeReq = true;
    private List<AnnouncementContent> announcementsList;

    private List<int> seenIds;

    // Runs once the last announcement is closed, or when there is none to show.
    private System.Action onAnnouncementsDone;

    private const char announcementSeparator = ';';

    public static GenericAnnouncementManager Instance
    {
        get
        {
            return ms_instance;
        }
    }

    public bool HasAnnouncements
    {
        get; set;
    }

    /// <summary>
    /// The first instance registers itself; any later one destroys only this component, not its
    /// GameObject.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            GameObject.DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static, so a destroyed duplicate leaves the live
        // instance in place.
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    public void OnInit()
    {
        // The announcements come from the server.
        HasAnnouncements = SystemSettings.EnableServerPart;
        LoadFromString(LocalSettings.AnnouncementsSeen);
    }

    public void OnPostInit()
    {
    }

    void MakeRequestGetGenericAnnouncementContent()
    {
        if (canMakeReq)
        {
            canMakeReq = false;
            RequestGetGenericAnnouncements req = new RequestGetGenericAnnouncements(RequestManagerPlayer.Instance);
            req.Init(RequestBase.MethodEnum.get, null);
            req.SetCallbacks(new RequestBase.RequestCompletionDelegate(this.GetGenericAnnouncementContentSuccesDelegate),
                    new RequestBase.RequestCompletionDelegate(this.GetGenericAnnouncementContentErrorDelegate));

            RequestManagerPlayer.Instance.MakeRequest(req);
        }
    }

    void GetGenericAnnouncementContentSuccesDelegate(RequestBase req)
    {
        canMakeReq = true;
        string resp = req.GetResponsePayload();

        try
        {
            // An empty payload parses nothing and does not call ShowAnnouncements. A null payload
            // throws here and is logged by the catch below.
            if (resp.Length > 0)
            {
                // For example, [{"id":3,"title":"A","text":"B"}] becomes {"collection":
                // [{"id":3,"title":"A","text":"B"}]}.
                resp = "{\"collection\": " + resp + "}";

                AnnouncementCollectionEnvelope envelope = new AnnouncementCollectionEnvelope();
                JsonUtility.FromJsonOverwrite(resp, envelope);
                announcementsList = envelope.collection;

                ShowAnnouncements();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    void GetGenericAnnouncementContentErrorDelegate(RequestBase req)
    {
        canMakeReq = true;
    }

    public void Save(int _id)
    {
        string saving = SaveToString(LocalSettings.AnnouncementsSeen, _id);
        LocalSettings.AnnouncementsSeen = saving;

    }

    /// <summary>
    /// Appends the separator and id unless seenIds already holds the id. Starting from an empty
    /// save, id 7 gives ";7" and a later 9 gives ";7;9". seenIds.Add runs even for a repeated id,
    /// so the list can hold duplicates while the string does not.
    /// </summary>
    public string SaveToString(string _localSave, int _id)
    {
        string saving = string.IsNullOrEmpty(_localSave) ? string.Empty : _localSave;

        if (seenIds == null)
        {
            seenIds = new List<int>();
        }

        if (!seenIds.Contains(_id))
        {
            saving += announcementSeparator.ToString() + _id.ToString();
        }
        seenIds.Add(_id);

        return saving;
    }

    public void LoadFromString(string _localSave)
    {
        if (string.IsNullOrEmpty(_localSave))
        {
            seenIds = null;
            return;
        }

        // The leading separator yields an empty first piece, which is skipped below; pieces that
        // fail int.Parse are dropped by the empty catch.
        string[] splitter = _localSave.Split(new char[] { announcementSeparator });

        if (splitter.Length < 1)
        {
            seenIds = null;
            return;
        }

        seenIds = new List<int>();
        foreach (string s in splitter)
        {
            if (!string.IsNullOrEmpty(s))
            {
                try
                {
                    int to = int.Parse(s);
                    seenIds.Add(to);
                }
                catch
                {
                }

            }

        }
    }

    public void ShowAnnouncements()
    {
        // Returning here leaves the remaining entries queued and does not run onAnnouncementsDone.
        if (!Util.CanShowAnyPopUpInMenuWithWinId("sagaBattlesMenu"))
        {
            return;
        }

        if (announcementsList.Count > 0)
        {
            AnnouncementContent ac = announcementsList[0];
            announcementsList.RemoveAt(0);

            // A seen entry is skipped by recursing. Each call removes one entry, so the recursion
            // depth is at most the list length.
            if (seenIds != null && seenIds.Count > 0 && seenIds.Contains(ac.id))
            {
                ShowAnnouncements();
            }
            else
            {
                // The id is saved as seen before the window opens, so it is not shown again even
                // if its popup is never dismissed with OK.
                Save(ac.id);
                WindowManager.Instance.OpenWindow("genericAnnouncement", false, new GenericAnnouncementPopupContext(ac, ShowAnnouncements));
            }
        }
        else if (onAnnouncementsDone != null)
        {
            onAnnouncementsDone();
        }
    }

    public void CheckAnnouncements(System.Action onDone = null)
    {
        // Each call replaces the stored callback; only the latest one runs when the chain ends.
        onAnnouncementsDone = onDone;
        // Nothing is requested while HasAnnouncements is false.
        if (this.HasAnnouncements)
        {
            MakeRequestGetGenericAnnouncementContent();
        }
        else if (onDone != null)
        {
            onDone();
        }
    }
}
