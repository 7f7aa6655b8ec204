/*
 * Editor-created asset listing contextual tutorial stages, each a TutorialBattle.Stage with a
 * checkpoint and a context trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialContextualAsset", menuName = "Tutorial/TutorialContextualAsset", order = 0)]
public class TutorialContextualAsset : ScriptableObject
{
	[Serializable]
	public class StageContextual : TutorialBattle.Stage
	{
		public TriggerCheckpoint triggerCheckpoint;
		/// <summary>
		/// Not serialized, so seen starts false on each run and is never written to the asset.
		/// </summary>
		[NonSerialized]
		public bool seen;
		public TriggerContext trigger = TriggerContext.NEVER;
	}

	[Serializable]
	public enum TriggerCheckpoint
	{
		NONE = -1,
		NEVER,
		DRAW_CARD,
		DISCARD_HAND_FULL
	}

	[Serializable]
	public enum TriggerContext
	{
		NEVER = -1,
		ALWAYS,
		ON_UNLOCK_STRENGTH,
		ON_UNLOCK_DEXTERITY,
		ON_UNLOCK_WISDOM,
		ON_RUN_OUT_OF_CARDS,
		ON_HAND_FULL
	}

	public List<StageContextual> entries;
}
