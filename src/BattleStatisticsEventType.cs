/// <summary>
/// Battle statistics event kinds, numbered implicitly from WIN_STATE (0) to RESTORE_HERO_HEALTH
/// (9).
/// </summary>
public enum BattleStatisticsEventType
{
    WIN_STATE = 0,
    GAMEMODE,
    BATTLE_ID,
    PLAYED_CARD_TYPE_FOLLOWER,
    PLAYED_CARD_TYPE_ACTION,
    PLAYED_CARD_TYPE_SUPPORT,
    DESTROYED_CARD_TYPE_FOLLOWER,
    DESTROYED_CARD_TYPE_SUPPORT,
    USE_HERO_ABILITY,
    RESTORE_HERO_HEALTH
}
