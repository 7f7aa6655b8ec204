/// <summary>
/// Carries the cards of the next level's unlock and that level's number.
/// </summary>
public class BattleRewardNextCardUnlockWndContext : Gfx2DWindowContext
{
	public CardFullItemData[] nextUnlock;
	public int nextLevel;
}
