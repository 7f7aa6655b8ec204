/*
 * Collects per-battle statistics for the player as named string and integer values, and sends them
 * to the server when the battle ends. OnBattleEnter empties both dictionaries, the Register
 * methods fill them during play, and OnBattleEnd adds the win state, game mode and battle id
 * before building and sending the request. Keys are lower-cased enum names, so each statistic is
 * held once. A later string write replaces the earlier one, while integer writes can add up. The
 * live instance is reached through the static Instance, set in Awake.
 */
using MelmeVio.Data;
using MelmeVio.User;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleStatisticsManager : GenericComponent, IManager
{		
    /// <summary>
    /// Set by the first instance to wake, and null before that and again after that instance is
    /// destroyed, so Instance can return null.
    /// </summary>
    static BattleStatisticsManager ms_instance = null;
    static RequestBase.RequestCompletionDelegate m_onComplete = null;
    /// <summary>
    /// String-valued statistics keyed by lower-cased event name, e.g. "win_state" -&gt; "win".
    /// </summary>
    Dictionary<string, string> dict_statistics_string = new Dictionary<string, string>();
    /// <summary>
    /// Integer counters keyed the same way, filled by the counting Register methods and written out
    /// as text when sent.
    /// </summary>
    Dictionary<string, int> dict_statistics_int = new Dictionary<string, int>();
	
	
    //*****************************
    // PROPERTIES
    //*****************************
    public static BattleStatisticsManager Instance
    {
        get { return ms_instance; }
    }
	
	
    //*****************************
    // MONO BEHAVIOR
    //*****************************
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            // A second instance removes only this component, so the first one stays as Instance.
            DestroyImmediate(this);
        }
    }
	
    void OnDestroy()
    {
        // A duplicate removed in Awake also runs OnDestroy, and this reference check keeps it from
        // clearing the live instance.
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }
	
	
    //*****************************
    // IManager IMPLEMENTATION
    //*****************************
	
    #region IManager implementation
    public void OnInit()
    {
        //Empty
    }


    public System.Collections.IEnumerator CoPostInit()
    {
        yield return null;
    }


    public void OnPostInit()
    {
        StartCoroutine(CoPostInit());
    }
	#endregion

    public void OnBattleEnter()
    {
        // Clearing here stops values from a previous battle from being sent with this one.
        dict_statistics_string.Clear();
        dict_statistics_int.Clear();
    }

    public void OnBattleEnd(LevelManager.ExitGameState exitState)
    {
        // Defaults must be registered before sending, since the request is built from the
        // dictionaries as they stand at that moment.
        GenerateDefaultStatistics(exitState);
        SendBattleStatistics();
    }
	
    public void SendBattleStatistics()
    {
        // Nothing is sent unless the quests feature is available for the current level-up state;
        // the collected values then stay until the next OnBattleEnter.
        if (MelmeVio.Data.StaticDataManager.Instance.GetFeaturesTableData.CheckFeatureAvailability(MelmeVio.Data.FeatureType.QUESTS, LevelManager.Instance.IsLevelUp))
        {
            RequestBattleStatistics.HelperRequest gdrs = ComputeStatisticsHelperRequest();
            RequestBattleStatistics rbs = new RequestBattleStatistics(RequestManagerPlayer.Instance);
            rbs.SetCallbacks((RequestBase __req) =>
                             {
                                 string rdata = __req.GetResponsePayload();
                                 return;
                             });

            // The statistics go out as a PUT through the player request manager.
            rbs.Init(RequestBase.MethodEnum.put, gdrs);
            RequestManagerPlayer.Instance.MakeRequest(rbs);
        }
    }

    public void GenerateDefaultStatistics(LevelManager.ExitGameState exitState)
    {
        string win_state = string.Empty;
        string game_mode = string.Empty;
        string battle_id = string.Empty;

        // Any exit state other than Abandon or Win is reported as "lose".
        if (exitState == LevelManager.ExitGameState.Abandon)
        {
            win_state = "abandon";
        }
        else if (exitState == LevelManager.ExitGameState.Win)
        {
            win_state = "win";
        }
        else
        {
            win_state = "lose";
        }

        // Scenario types other than PHONECALLS and PVP count as "saga".
        if (ScenarioManager.Instance.SelectedBattle.scenario.type == Scenario.Type.PHONECALLS)
        {
            game_mode = "phonecall";
        }
        else if (ScenarioManager.Instance.SelectedBattle.scenario.type == Scenario.Type.PVP)
        {
            game_mode = "pvp";
        }
        else
        {
            game_mode = "saga";
        }

        battle_id = ScenarioManager.Instance.SelectedBattle.id.ToString();
        RegisterEvent(BattleStatisticsEventType.WIN_STATE, win_state);
        RegisterEvent(BattleStatisticsEventType.GAMEMODE, game_mode);
        RegisterEvent(BattleStatisticsEventType.BATTLE_ID, battle_id);
    }
	
    public RequestBattleStatistics.HelperRequest ComputeStatisticsHelperRequest()
    {
        RequestBattleStatistics.HelperRequest battlestatistics = new RequestBattleStatistics.HelperRequest();

        // String statistics are listed first, then integer ones, and each becomes a name/value
        // entry with data left null.
        foreach (string iter in dict_statistics_string.Keys)
        {
            battlestatistics.stats.Add(new RequestBattleStatistics.Helper { name = iter, value = dict_statistics_string[iter], data = null });
        }

        foreach (string iter in dict_statistics_int.Keys)
        {
            // Counters are sent as decimal text, e.g. restore_hero_health at 5 becomes value "5".
            battlestatistics.stats.Add(new RequestBattleStatistics.Helper { name = iter, value = dict_statistics_int[iter].ToString(), data = null });
        }
        	
        return battlestatistics;
    }
	
    public void RegisterEvent(BattleStatisticsEventType eventType, string sVal)
    {
        // E.g. WIN_STATE becomes the key "win_state", so the same enum value always maps to the
        // same key.
        string stringKey = eventType.ToString().ToLower();
        
        if (dict_statistics_string.ContainsKey(stringKey))
        {   //if exists override it.
            dict_statistics_string[stringKey] = sVal;
        }
        else
        {
            dict_statistics_string.Add(stringKey, sVal);
        }
    }
	
    public void RegisterEvent(BattleStatisticsEventType eventType, int intVal, bool increment)
    {
        string stringKey = eventType.ToString().ToLower();
        
        // With increment, an existing 2 plus intVal 1 gives 3; without it the value is replaced by
        // intVal. The first write for a key stores intVal either way.
        if (dict_statistics_int.ContainsKey(stringKey))
        {   //if exists increment the value or override it
            int counter = dict_statistics_int[stringKey];
            if (increment)
            {
                counter = counter + intVal;
                dict_statistics_int[stringKey] = counter;
            }
            else
            {
                dict_statistics_int[stringKey] = intVal;
            }
        }
        else //Else create a key with the specified val.
        {
            dict_statistics_int.Add(stringKey, intVal);
        }
    }
	
    public void RegisterDestroyCardsEvent(List<CardInstance> list)
    {
        foreach (CardInstance iter in list)
        {
            CardType cardType = iter.asset.cardType;
            SideLogic inSide = iter.sideLogic;

            // Only cards on Player2's side count, and only while Player2 is not the current side.
            // Each such ally adds 1 to the follower count and each encounter adds 1 to the support
            // count; other types add nothing.
            if (inSide == CardGameLogic.Instance.Player2 && !inSide.IsCurrent())
            {
                if (cardType == CardType.ALLY)
                {
                    RegisterEvent(BattleStatisticsEventType.DESTROYED_CARD_TYPE_FOLLOWER, 1, true);
                }
                else if (cardType == CardType.ENCOUNTER)
                {
                    RegisterEvent(BattleStatisticsEventType.DESTROYED_CARD_TYPE_SUPPORT, 1, true);
                }
            }
        }
    }

    public void RegisterPlayCardEvent(CardInstance card)
    {
        SideLogic oSide = card.sideLogic;

        // Only Player1's plays are counted. An ABILITY card counts as a hero ability use, and
        // types without a case are ignored.
        if (oSide == CardGameLogic.Instance.Player1)
        {
            switch (card.asset.cardType)
            {
                case CardType.ACTION:
                    RegisterEvent(BattleStatisticsEventType.PLAYED_CARD_TYPE_ACTION, 1, true);
                    break;
                case CardType.ENCOUNTER:
                    RegisterEvent(BattleStatisticsEventType.PLAYED_CARD_TYPE_SUPPORT, 1, true);
                    break;
                case CardType.ALLY:
                    RegisterEvent(BattleStatisticsEventType.PLAYED_CARD_TYPE_FOLLOWER, 1, true);
                    break;
                case CardType.ABILITY:
                    RegisterEvent(BattleStatisticsEventType.USE_HERO_ABILITY, 1, true);
                    break;
                default:
                    break;
            }
        }
    }

    public void RegisterRestoreHealthEvent(int val)
    {
        // Adds val to the running total, so several heals in one battle sum up.
        RegisterEvent(BattleStatisticsEventType.RESTORE_HERO_HEALTH, val, true);
    }
}
