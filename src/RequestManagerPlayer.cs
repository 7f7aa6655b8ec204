using UnityEngine;
using MelmeVio.Data;
using MelmeVio.User;
using MelmeVio.Utils;

/// <summary>
/// The player's request manager, made from the scenes' server prefab and kept across scene loads
/// (until a restart clears the persistent objects). The User it signs in lives on the same object.
/// </summary>
public class RequestManagerPlayer : RequestManager
{
    static RequestManagerPlayer ms_instance;
    public static RequestManagerPlayer Instance
    {
        get { return ms_instance; }
    }

    /// <summary>
    /// The static data is loaded through this manager; it exists from the start, so code reading
    /// it early (onboarding events) finds it not yet loaded.
    /// </summary>
    StaticDataManager staticData;

    void Awake()
    {
        ms_instance = this;
        staticData = new StaticDataManager();
        PersistenceTracker.MakePersistent(gameObject);
        if (GetComponent<User>() == null)
        {
            gameObject.AddComponent<User>();
        }
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
            staticData.OnDestroy();
        }
    }

    /// <summary>
    /// Loads the saved credentials and hands them to this manager; with bRegister a player without
    /// credentials is registered, and HasCredentials turns true once the server answers.
    /// </summary>
    public void InitUser(bool bRegister = true)
    {
        User.Instance.SetManager(this);
        User.Instance.InitUser(bRegister);
    }
}
