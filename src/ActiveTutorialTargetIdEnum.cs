/// <summary>
/// Menu elements a menu tutorial stage can focus or switch off (ActiveTutorialComponent).
/// </summary>
public enum ActiveTutorialTargetIdEnum
{
    None = 0,

    // main menu
    MainMenuPlay,
    MainMenuCards,
    MainMenuShop,
    MainMenuQuests,
    MainMenuPhonecalls,
    MainMenuPVP,
    MainMenuProfile,
    MainMenuSettings,
    MainMenuBack,

    // saga and battles
    SagaBattleItem,
    SagaStartBattleButton,
    PhonecallsBattleButton,
    PVPBattleButton,

    // cards and decks
    CardsCollectionCard,
    CardsCollectionDecksTab,
    CardsCollectionCurrentDeck,
    CardUpgradeButton,
    DeckEditCollectionCard,
    DeckEditDeckCard,
    DeckEditDoneButton,

    // shop and quests
    ShopFreeBox,
    ShopDailyDeals,
    DailyDealsFreeDeal,
    QuestsClaimButton
}
