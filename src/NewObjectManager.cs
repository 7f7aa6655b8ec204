using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Remembers which objects the player has already looked at, in one JSON file; an object not yet
/// seen is "new" and gets a badge.
/// </summary>
public class NewObjectManager : GenericComponent, IManager
{
    public enum Object_Type
    {
        CARD
    }

    [Serializable]
    private class SeenData
    {
        public List<int> cards = new List<int>();
    }

    private static NewObjectManager ms_instance;
    public static NewObjectManager Instance { get { return ms_instance; } }

    private SeenData seen = new SeenData();

    private static string Filename { get { return Path.Combine(Application.persistentDataPath, "NewObjects"); } }

    /// <summary>
    /// Removes the file; what is loaded stays until the next write.
    /// </summary>
    public static void Delete()
    {
        if (File.Exists(Filename))
        {
            File.Delete(Filename);
        }
    }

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
        if (File.Exists(Filename))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Filename), seen);
        }
    }

    public void OnPostInit()
    {
    }

    private List<int> GetList(Object_Type type)
    {
        return seen.cards;
    }

    public bool IsNewItem(Object_Type type, int id)
    {
        return !GetList(type).Contains(id);
    }

    public void SetItemSeen(Object_Type type, int id)
    {
        List<int> list = GetList(type);
        if (!list.Contains(id))
        {
            list.Add(id);
            File.WriteAllText(Filename, JsonUtility.ToJson(seen));
        }
    }
}
