/*
 * Serializable rule tree node whose type picks a combination, constant or reference case, with
 * nested rules in children and a target in reference.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ScenarioRule {

  [Serializable] public enum Type {
    NONE = -1,

    // Combination
    LOGIC_AND = 1,
    LOGIC_OR = 2,
    LOGIC_NOT = 3,

    // Constant
    ALWAYS = 4,
    NEVER = 5,

    // Reference
    IS_UNLOCKED = 6,
    IS_WON = 7,
  }

  public Type type;
  public ScenarioRuleRef reference;

  public List<ScenarioRule> children;
}
