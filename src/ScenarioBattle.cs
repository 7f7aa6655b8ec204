using System;
using System.Collections.Generic;

/// <summary>
/// One battle of a scenario: the decks, who starts, the stories around it and what winning it
/// unlocks. scenario is set by ScenarioManager from the list holding the battle.
/// </summary>
[Serializable]
public class ScenarioBattle
{
    public int id;
    public string name;
    public string description;
    /// 1-based place in the scenario.
    public int position = 1;
    public int minLevel;
    public int energyCost;
    public ScenarioState state = ScenarioState.LOCKED;

    public Deck playerDeck;
    public Deck enemyDeck;
    public bool playerSelectableDeck;
    public int startDrawCards = 3;
    public ScenarioBattleChooseFirstType chooseFirstType = ScenarioBattleChooseFirstType.PLAYER_IS_FIRST;

    public StoryIdEnum StoryId = new StoryIdEnum();
    public StoryIdEnum WinBattleStoryId = new StoryIdEnum();
    public StoryIdEnum LoseBattleStoryId = new StoryIdEnum();

    public bool isTutorialBattleVisibleInSaga;
    public List<MainMenuItemType> unlocks = new List<MainMenuItemType>();
    /// Rewards granted when playing without the server.
    public List<Reward> winReward = new List<Reward>();

    [NonSerialized]
    public Scenario scenario;
    /// The player's own deck of the battle deck's class, when the battle deck is imposed.
    [NonSerialized]
    public Deck playerUserDeck;

    public int GetEnergyCost()
    {
        return energyCost;
    }

    public Deck GetDeckForPlayer(ScenarioBattlePlayer player)
    {
        if (player == ScenarioBattlePlayer.Player_2)
        {
            return enemyDeck;
        }
        return playerUserDeck != null ? playerUserDeck : playerDeck;
    }
}
