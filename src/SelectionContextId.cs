/// <summary>
/// Selection contexts coded explicitly from 0 to 18, with NONE at -1; the RARITY_ values run 10 to
/// 14 in the same order as Rarity's COMMON to NO_GEM.
/// </summary>
public enum SelectionContextId
{
    NONE = -1,
    HAND_PLAYABLE = 0,
    HAND_DISCARD = 1,
    INGAME_PLAYABLE = 2,
    SELECTED_DAMAGE = 3,
    ABILITY_PLAYABLE_DIRECTIONAL = 4,
    ABILITY_PLAYABLE_NONDIRECTIONAL = 5,
    SELECTED_HEAL = 6,
    MULLIGAN_KEEP = 7,
    MULLIGAN_DISCARD = 8,
    SELECTED_CONDIDATE = 9,
    RARITY_COMMON = 10,
    RARITY_RARE = 11,
    RARITY_EPIC = 12,
    RARITY_LEGENDARY = 13,
    RARITY_NOGEM = 14,
    HAND = 15,
    ENEMY_HAND = 16,
    HELPER_TARGET = 17,
    CURRENT_TARGET = 18
}
