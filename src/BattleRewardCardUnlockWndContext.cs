/*
 * Builds the data for the card-unlock window, wrapping each unlocked CardAsset in a
 * CardFullItemData tagged REWARDS_CARD_UNLOCK. The battle factory fills unlocked and battleId,
 * leaving nextUnlock null and level 0. The level factory fills unlocked, nextUnlock and level,
 * leaving battleId 0.
 */
using MelmeVio.Data;
using MelmeVio.User;

public class BattleRewardCardUnlockWndContext : Gfx2DWindowContext
{
    public CardFullItemData[] unlocked;
    public CardFullItemData[] nextUnlock;
    public int level;
    public int battleId;

    private BattleRewardCardUnlockWndContext(CardAsset[] _unlocked, int _currentBattle)
    {
        // An empty lookup array gives an empty unlocked list, and the window then hides every
        // slot.
        unlocked = new CardFullItemData[_unlocked.Length];
        for (int i = 0; i < _unlocked.Length; ++i)
        {
            unlocked[i] = new CardFullItemData(_unlocked[i], EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK);
        }

        battleId = _currentBattle;
    }

    private BattleRewardCardUnlockWndContext(CardAsset[] _unlocked, CardAsset[] _nextUnlocked, int _currenLevel)
    {
        unlocked = new CardFullItemData[_unlocked.Length];
        for (int i = 0; i < _unlocked.Length; ++i)
        {
            unlocked[i] = new CardFullItemData(_unlocked[i], EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK);
        }

        nextUnlock = new CardFullItemData[_nextUnlocked.Length];
        for (int i = 0; i < _nextUnlocked.Length; ++i)
        {
            nextUnlock[i] = new CardFullItemData(_nextUnlocked[i], EntityListItemData.OwnerType.REWARDS_CARD_UNLOCK);
        }

        level = _currenLevel;
    }

    public static BattleRewardCardUnlockWndContext MakeContextForBattle(int _id)
    {
        return new BattleRewardCardUnlockWndContext(StaticDataManager.Instance.GetCardsUnlockDefinitionTableData.GetUnlockedCardByBattle(_id), _id);
    }

    public static BattleRewardCardUnlockWndContext MakeContextForLevel(int _level)
    {
        // Looks up the cards for _level and for _level + 1, but stores User.Instance.Level as
        // level; TryShowLevelUnlock passes that same value.
        return new BattleRewardCardUnlockWndContext(StaticDataManager.Instance.GetCardsUnlockDefinitionTableData.GetUnlockedCardByLevel(_level), StaticDataManager.Instance.GetCardsUnlockDefinitionTableData.GetUnlockedCardByLevel(_level + 1), User.Instance.Level);
    }
}
