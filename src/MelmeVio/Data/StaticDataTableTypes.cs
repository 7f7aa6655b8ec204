/*
 * Identifiers for static data tables, set mostly in steps of ten from 10 to 250.
 */
namespace MelmeVio.Data {
    public enum StaticDataTableTypes {
		GameSettings = 10,
        /// <summary>
        /// CardAbility takes 11, between GameSettings at 10 and Cards at 20, off the step of ten.
        /// </summary>
        CardAbility = 11,
		Cards = 20,
		Decks = 30,
        Scenario = 40,
        ScenarioBattle = 50,
        ScenarioBattleRewards = 60,
        Quests = 70,
        QuestRewards = 80,
		Currencies = 90,
		Packs = 100,
		Items = 110,
        CardsUpgradeDefaultCost = 120,
		Shop = 130,
		Xp = 140,
		UserXp = 150,
		Ability = 160,
		AbilityUpgrade = 170,
		Avatars = 180,
		SpecialUserItems = 190,
		GachaBox = 200,
		GachaBoxDefinition = 210,
        CardsUnlock = 220,
		DailyLogin = 230,
		Features = 240,
        CardsPriorities = 250,
	}
}
