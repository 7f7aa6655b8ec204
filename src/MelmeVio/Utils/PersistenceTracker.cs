/*
 * Keeps a lazily created singleton registry of GameObjects marked DontDestroyOnLoad, each with an
 * optional restart callback. ClearAllPersistent runs each callback, destroys the live objects and
 * empties the registry, so a later scene load starts without them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelmeVio.Utils
{
    public class PersistenceTracker
    {
        private static PersistenceTracker instance;
        private static PersistenceTracker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PersistenceTracker();
                }

                return instance;
            }
        }

        private List<Persistent> persistent = new List<Persistent>(); 

        public static void MakePersistent (GameObject _obj, System.Action _OnRestart = null)
        {
            Instance.persistent.Add(new Persistent(_obj, _OnRestart));
            Object.DontDestroyOnLoad(_obj);
        }

        public static void ClearAllPersistent()
        {
            Instance.ClearAllPersistentInternal();
        }

        private void ClearAllPersistentInternal()
        {
            Debug.LogWarning("Clearing all persistent object!");

            // Entries whose object was already destroyed elsewhere fail the Unity null check and
            // are skipped without running their callback. For live objects, the callback runs
            // before Destroy.
            for (int i = persistent.Count - 1; i >= 0; i--)
            {
                if (persistent[i].obj != null)
                {
                    persistent[i].OnRestart.Invoke();
                    Object.Destroy(persistent[i].obj);
                }
            }

            persistent.Clear();
        }
    }

    class Persistent
    {
        public GameObject obj;
        public System.Action OnRestart;

        public Persistent (GameObject _obj, System.Action _OnRestart)
        {
            obj = _obj;
            // A null callback becomes a no-op, so ClearAllPersistentInternal can call Invoke
            // without a null check.
            OnRestart = (_OnRestart == null) ? Empty : _OnRestart;
        }

        private void Empty () { }
    }

}
