/*
 * Serializable data for one scripted tutorial battle: a list of turns, each with player and enemy
 * stages, plus battle-wide features and flags. Stage holds what a step shows and how it is
 * validated; StageSequential adds features and a trigger, and StagePlayer and StageEnemy add the
 * player's selection style or the enemy's action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialBattle
{
	[Serializable]
	public class DetailEntry
	{
		public EntryType entryType;
		public string title;
		public string text;
		public DetailAnchor anchor;
		public TutorialWidget.SelectionTarget selectionTarget;
		public Color color;
		/// <summary>
		/// Inspector sliders keep both offsets between 0 and 1, with 0.5 as the default.
		/// </summary>
		[Range(0f, 1f)]
		public float offsetX = 0.5f;
		[Range(0f, 1f)]
		public float offsetY = 0.5f;
	}

	[Serializable]
	public class MisstepEntry
	{
		public TutorialWidget.SelectionTarget target;
		public string showError;
	}

	[Serializable]
	public class Stage
	{
		public string title;
		public ValidateTypes validateType;
		public string text;
		public string textBottom;
		public float delay;
		public float delayBox;
		public List<MisstepEntry> missteps;
		public List<DetailEntry> detailedTargets;
		/// <summary>
		/// All three targets default to NONE, so a stage with no selection or input needs no setup.
		/// </summary>
		public TutorialWidget.SelectionTarget selectTarget = TutorialWidget.SelectionTarget.NONE;
		public TutorialWidget.SelectionTarget inputTarget = TutorialWidget.SelectionTarget.NONE;
		public TutorialWidget.SelectionTarget inputTargetDest = TutorialWidget.SelectionTarget.NONE;
	}

	[Serializable]
	public class StageSequential : Stage
	{
		public List<TutorialManager.ProgressiveFeature> tutorialFeatures;
		public Trigger stageMoment;
	}

	[Serializable]
	public class StagePlayer : StageSequential
	{
		public SelectType selectType;
	}

	[Serializable]
	public class StageEnemy : StageSequential
	{
		public EnemyAction action;
	}

	[Serializable]
	public class Turn
	{
		public string title;
		public List<StagePlayer> playerStage;
		/// <summary>
		/// Unity saves these lists under their field names, so renaming playerStage or enemystage
		/// drops data already stored in assets.
		/// </summary>
		public List<StageEnemy> enemystage;
	}

	/// <summary>
	/// Unity stores enum fields in assets by their numeric value, so reordering or inserting
	/// members changes what existing tutorial data means.
	/// </summary>
	public enum DetailAnchor
	{
		NONE = -1,
		TOP_LEFT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
		TOP_RIGHT,
		LEFT,
		RIGHT
	}

	public enum EnemyAction
	{
		NONE = -1,
		PLAY_HAND_CARD,
		ATTACK_ALLY_WITH_ALLY,
		ATTACK_HERO_WITH_ALLY,
		USE_ABILITY,
		DO_NOTHING,
		PLAY_HAND_CARD_ALLY,
		PLAY_HAND_CARD_ENCOUNTER,
		PLAY_HAND_CARD_ACTION
	}

	public enum EntryType
	{
		DETAILED,
		SIMPLE
	}

	public enum SelectType
	{
		NONE = -1,
		ARROW,
		HIGHLIGHT,
		HAND_TAP_LEFT,
		HAND_TAP_HOLD,
		HAND_TAP_RIGHT,
		HAND_DRAG_AND_DROP,
		HAND_DRAG_AND_DROP_CONTINUOUS,
		HAND_TAP,
		HIGHLIGHT_DETAILS,
		DETAILED_TARGETS,
		HAND_TAP_FLIPPED
	}

	[Serializable]
	public enum Trigger
	{
		NEVER = -1,
		ALWAYS,
		ON_DRAW_CARD,
		/// <summary>
		/// BOT_ACTION is pinned to 4, so values 2 and 3 are unused and the members after it
		/// continue from 5.
		/// </summary>
		BOT_ACTION = 4,
		ON_MAIN_INPUT,
		ON_BOT_PLAY_CARD_DETAIL,
		ON_PLAY_ENCOUNTER_END_TURN,
		ON_MANUAL_SELECT,
		ON_PLAYER_PLAY_CARD_DETAIL,
		ON_DRAW_CARD_MULLIGAN
	}

	[Serializable]
	public enum ValidateTypes
	{
		NONE = -1,
		PRESSED_BUTTON,
		ENTER_INGAME,
		TAP_TUTORIAL_WIDGET,
		ALLY_ATTACK,
		PLAY_CARD_ACTION,
		USE_ABILITY,
		HOLD,
		MANUAL_SELECT,
		TIMER,
		PLAY_DROP_CARD,
		TAP_CARD_MULIGAN,
		PRESS_BUTTON_MULLIGAN_CONFIRM,
		TIMER_WITH_TAP,
		ENTER_HAND
	}

	public StoryIdEnum StoryId;
	public bool blockButtonUntilEndTurn;
	public List<TutorialManager.ProgressiveFeature> battleTutorialFeatures;
	public List<Turn> turns;
	public bool showUpgradeScreen;
}
