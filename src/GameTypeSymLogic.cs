/// <summary>
/// On game end, a PLAYER_SYM1 win starts the level win flow, a PLAYER_SYM2 win starts the loss
/// flow, and any other winner warns.
/// </summary>
public class GameTypeSymLogic : GameTypeLogic {
	void Awake() {
		type = CardGameType.SYMMETRICAL;
	}

	protected override void OnGameEnd() {
		base.OnGameEnd();
		if (winnerSide == SideType.PLAYER_SYM1) {
			LevelManager.Instance.StartWin();
		} else if (winnerSide == SideType.PLAYER_SYM2) {
			LevelManager.Instance.StartLose();
		} else {
			Util.WarnIllegal();
		}
	}
}
