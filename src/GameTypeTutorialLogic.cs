/*
 * After the base end-of-game handling, a PLAYER_TUT win starts the level win, a BOT_TUT win starts
 * the loss, and any other winner warns.
 */
using UnityEngine;

public class GameTypeTutorialLogic : GameTypeLogic {
	void Awake() {
		type = CardGameType.TUTORIAL;
	}

	protected override void OnGameEnd() {
		base.OnGameEnd();
		if (winnerSide == SideType.PLAYER_TUT) {
			LevelManager.Instance.StartWin();
		} else if (winnerSide == SideType.BOT_TUT) {
			LevelManager.Instance.StartLose();
		} else {
			Util.WarnIllegal();
		}
	}
}
