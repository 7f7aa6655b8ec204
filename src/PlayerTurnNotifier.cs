/*
 * Sets up the turn-start display for a side. It shows the player notifier for Player1 and the
 * enemy notifier for Player2, marks the side as playing effects and passes the side to
 * PlayerTurnRoot. It then plays the your-turn sound for Player1 and the enemy sound for any other
 * side, when that clip is set.
 */
using UnityEngine;

public class PlayerTurnNotifier : Gfx2DComponent
{
	public GameObject playerNotifier;
	public GameObject enemyNotifier;

	public PlayerTurnRoot playerTurnRoot;

	public AudioClipComponent yourTurnSfx;
	public AudioClipComponent enemyTurnSfx;

	private SideLogic sideLogic;

	public void Setup(SideLogic sideLogic_) {
		Util.Assert(sideLogic_ != null);
		sideLogic = sideLogic_;
		// PlayerTurnRoot.MarkEffectEnded clears this flag again.
		sideLogic.IsPlayingEffects = true;

		Util.Assert(playerNotifier != null);
		playerNotifier.SetActive(sideLogic == CardGameLogic.Instance.Player1);
		Util.Assert(enemyNotifier != null);
		enemyNotifier.SetActive(sideLogic == CardGameLogic.Instance.Player2);

		Util.Assert(playerTurnRoot != null);
		playerTurnRoot.Setup(sideLogic);

		if (sideLogic == CardGameLogic.Instance.Player1) {
			if (yourTurnSfx != null) {
				yourTurnSfx.Play();
			}
		}
		else {
			if (enemyTurnSfx != null) {
				enemyTurnSfx.Play();
			}
		}
	}
}
