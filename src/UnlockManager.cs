/*
 * Singleton that answers whether main menu items are unlocked or time-locked. With the server part
 * disabled, every item counts as unlocked. Phone calls and PVP need their feature available in the
 * static features table and their scenario type unlocked. Any other item is unlocked by the first
 * tutorial or adventure battle listing it, once that battle is no longer LOCKED. OnPostInit starts
 * a coroutine that only waits one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnlockManager : GenericComponent, IManager
{
    private static UnlockManager ms_instance;
    public static UnlockManager Instance { get { return ms_instance; } }

    private void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
            return;
        }

        DestroyImmediate(this);
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
            ms_instance = null;
    }


    public void OnInit()
    {
    }

    public IEnumerator CoPostInit()
    {
        yield return null;
    }

    public void OnPostInit()
    {
        StartCoroutine(CoPostInit());
    }

    public Boolean IsUnlocked(MainMenuItemType targetId)
    {
        if (!SystemSettings.EnableServerPart)
            return true;

        if (targetId == MainMenuItemType.MenuPhonecalls)
        {
            return IsUnlocked(MelmeVio.Data.FeatureType.PHONECALL, Scenario.Type.PHONECALLS);
        }

        if (targetId == MainMenuItemType.MenuPVP)
        {
            return IsUnlocked(MelmeVio.Data.FeatureType.PVP, Scenario.Type.PVP);
        }
        
        List< Scenario > scenarios = ScenarioManager.Instance.scenarioManagerAsset.Scenarios; 
        // Scenarios and battles are scanned in list order, and the first battle listing the item
        // decides. An item that no battle lists stays locked.
        for ( int i = 0; i < scenarios.Count; ++i)
        {
            Scenario aScenario = scenarios[i];
            if (aScenario.type != Scenario.Type.TUTORIAL 
                && aScenario.type != Scenario.Type.ADVENTURE )
                  continue;

            List<ScenarioBattle> aBattleCollection
                     = aScenario.battles;
            for ( int j = 0; j < aBattleCollection.Count; ++j)
            {
                ScenarioBattle aScenarioBattle = aBattleCollection[j];

                if (aScenarioBattle.unlocks.Contains(targetId))
                {
                    return aScenarioBattle.state != ScenarioState.LOCKED;
                }
            }
        }

        return false;
    }

    bool IsUnlocked(MelmeVio.Data.FeatureType _feature, Scenario.Type _scenarioType)
    {
        if (MelmeVio.Data.StaticDataManager.Instance.GetFeaturesTableData.CheckFeatureAvailability(_feature))
            return ScenarioManager.Instance.IsScenarioUnlocked(_scenarioType);
        else
            return false;
    }

    public Boolean IsTimeLocked(MainMenuItemType menuItem)
    {
        switch (menuItem)
        {
            case MainMenuItemType.MenuPhonecalls:
                // Phone calls are time-locked whenever no phone call is active; no other item is
                // ever time-locked.
                return ScenarioManager.Instance.IsPhoneCallActive() == false;
        }

        return false;
    }
}
