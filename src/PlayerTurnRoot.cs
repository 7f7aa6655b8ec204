/*
 * Keeps the side given by Setup and clears its IsPlayingEffects flag when MarkEffectEnded is
 * called, so Setup must come first.
 */
using UnityEngine;

public class PlayerTurnRoot : Gfx2DComponent
{
	private SideLogic sideLogic;

	public void Setup(SideLogic sideLogic_) {
		Util.Assert(sideLogic_ != null);
		sideLogic = sideLogic_;
	}

	public void MarkEffectEnded() {
		Util.Assert(sideLogic != null);
		sideLogic.IsPlayingEffects = false;
	}
}
