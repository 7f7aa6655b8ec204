/*
 * Editor-created asset holding the scenario list that ScenarioManager links, searches and updates.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ScenarioManagerAsset", menuName = "CardGame/Meta/ScenarioManagerAsset", order = 0)]
public class ScenarioManagerAsset : ScriptableObject
{
    public List<Scenario> Scenarios = new List<Scenario>();
}
