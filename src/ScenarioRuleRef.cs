/*
 * Serializable reference of a scenario or scenario battle kind, defaulting to NONE.
 */
using System;

[Serializable]
public class ScenarioRuleRef {

  [Serializable] public enum Type {
    NONE = -1,

    SCENARIO = 1,
    SCENARIO_BATTLE = 2,
  }

  public Type type = Type.NONE;
  public int value;
}
