/// <summary>
/// At game end, a PLAYER_VSB win starts the level win, a BOT_VSB win starts the loss, and any other
/// winner warns.
/// </summary>
public class GameTypeVSBotLogic : GameTypeLogic {
	void Awake() {
		type = CardGameType.VSBOT;
	}

	protected override void OnGameEnd() {
		base.OnGameEnd();
		if (winnerSide == SideType.PLAYER_VSB) {
			LevelManager.Instance.StartWin();
		} else if (winnerSide == SideType.BOT_VSB) {
			LevelManager.Instance.StartLose();
		} else {
			Util.WarnIllegal();
		}
	}
}
