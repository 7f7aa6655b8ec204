using System;
using UnityEngine;
using MelmeVio.Time;

/// <summary>
/// Scene singleton holding the scenarios (ScenarioManagerAsset), the battle the player picked and
/// the phone-call timing.
/// </summary>
public class ScenarioManager : GenericComponent, IManager
{
    private static ScenarioManager ms_instance;
    public static ScenarioManager Instance { get { return ms_instance; } }

    public ScenarioManagerAsset scenarioManagerAsset;

    /// Start of the last phone call; MinValue when none was played.
    [NonSerialized]
    public DateTime phonecallStartDate = DateTime.MinValue;
    [NonSerialized]
    public int lastPhonecallPlayedId = -1;

    [NonSerialized]
    public LevelManager.ExitGameState lastBattleExitState;
    [NonSerialized]
    public Scenario.Type lastBattleScenarioType = Scenario.Type.NONE;

    private ScenarioBattle selectedBattle;
    public Scenario SelectedScenario { get; set; }

    /// Selecting a battle selects its scenario too.
    public ScenarioBattle SelectedBattle
    {
        get { return selectedBattle; }
        set
        {
            selectedBattle = value;
            if (value != null)
            {
                SelectedScenario = value.scenario;
            }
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
        LinkBattles();
    }

    public void OnPostInit()
    {
    }

    private void LinkBattles()
    {
        foreach (Scenario scenario in scenarioManagerAsset.Scenarios)
        {
            foreach (ScenarioBattle battle in scenario.battles)
            {
                battle.scenario = scenario;
            }
        }
    }

    /// <summary>
    /// Copies the player's progress onto the scenarios; runs once the progress is downloaded.
    /// </summary>
    public void LoadScenarios()
    {
        LinkBattles();
        MelmeVio.User.BattleProgress progress = MelmeVio.User.User.Instance.GetUserProgress;
        if (progress.HasProgress)
        {
            progress.SyncClientAsset(scenarioManagerAsset);
        }
    }

    public Scenario FindFirstScenario(Scenario.Type type)
    {
        return scenarioManagerAsset.Scenarios.Find(s => s.type == type);
    }

    public ScenarioBattle FindScenarioBattle(int battleId)
    {
        foreach (Scenario scenario in scenarioManagerAsset.Scenarios)
        {
            ScenarioBattle battle = scenario.battles.Find(b => b.id == battleId);
            if (battle != null)
            {
                return battle;
            }
        }
        return null;
    }

    public bool IsScenarioUnlocked(Scenario.Type type)
    {
        Scenario scenario = FindFirstScenario(type);
        return scenario != null && scenario.state != ScenarioState.LOCKED;
    }

    /// <summary>
    /// A phone call can be taken once the interval since the last one has passed.
    /// </summary>
    public bool IsPhoneCallActive()
    {
        if (phonecallStartDate == DateTime.MinValue)
        {
            return true;
        }
        DateTime next = phonecallStartDate.AddMinutes(SystemSettings.Instance.GetPhonecallInterval);
        return ServerTime.Instance.GetSecondsSince(next) >= 0;
    }

    public void UpdateLastBattleInfo(LevelManager.ExitGameState exitState, Scenario.Type scenarioType)
    {
        lastBattleExitState = exitState;
        lastBattleScenarioType = scenarioType;
    }
}
