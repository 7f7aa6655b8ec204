/*
 * Supplies the battle warning texts through one shared ScriptableObject. Instance resolves it
 * lazily: the first read loads the GameText asset from Resources, creates a new instance if that
 * load finds nothing, and caches the result so later reads return the same object.
 */
using UnityEngine;

/// <summary>
/// Texts shown in battle when a card cannot be played. Loaded from Resources/GameText; the field
/// values are the defaults when the asset sets none.
/// </summary>
[CreateAssetMenu(fileName = "GameText", menuName = "CardGame/GameText", order = 0)]
public class GameText : ScriptableObject
{
    /// <summary>
    /// Shared by every caller; it stays null until Instance is first read.
    /// </summary>
    private static GameText ms_instance;

    public static GameText Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = Resources.Load<GameText>("GameText");
                if (ms_instance == null)
                {
                    // Without this fallback the getter would return null; the created object
                    // carries the field initializers below as its texts.
                    ms_instance = CreateInstance<GameText>();
                }
            }
            return ms_instance;
        }
    }

    public string tutorialWarningNotEnoughMana = "Not enough energy to play this card.";
    public string tutorialWarningBoardFull = "Your board is full.";
    public string tutorialWarningSupportFull = "Your support slots are full.";
    public string tutorialWarningCannotPlayCardDefault = "You cannot play this card now.";
    public string tutorialWarningCannotPlayAbilityDefault = "You cannot use this ability now.";
    public string ingameCannotPlayThisTurn = "You cannot play this turn.";
    public string ingameActionNotEnoughAttributes = "Your hero lacks the attributes for this card.";
    public string ingameActionNoFriendlyFollower = "You need an ally on the board for this card.";
    public string ingameActionNoEnemyFollower = "There is no enemy ally to target.";
    public string ingameActionNoEnemySupport = "There is no enemy support to target.";
    public string ingameActionNoSubclassEnemyFollower = "There is no enemy {0} to target.";
}
