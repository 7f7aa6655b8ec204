using System;
using System.Collections.Generic;

/// <summary>
/// A sequence of battles (the saga, the tutorial, the phone calls, PvP). Its state comes from the
/// player's progress (BattleProgress.SyncClientAsset).
/// </summary>
[Serializable]
public class Scenario
{
    public enum Type
    {
        NONE = -1,
        TUTORIAL = 1,
        ADVENTURE = 2,
        PHONECALLS = 3,
        PVP = 4
    }

    public int id;
    public string name;
    public Type type = Type.ADVENTURE;
    public ScenarioState state = ScenarioState.LOCKED;
    public List<ScenarioBattle> battles = new List<ScenarioBattle>();
}
