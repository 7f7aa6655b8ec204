/*
 * Holds the card game's tunable settings as a Unity asset: debug toggles, hand, draw and mana
 * limits, and notification and bot timings. It also holds lookup lists for attribute icons and
 * selection colors. Both lookup methods search their list linearly and return the first entry
 * whose key matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[CreateAssetMenu(fileName = "CardGameAsset", menuName = "CardGame/CardGameAsset")]
public class CardGameAsset : ScriptableObject
{
	public List<AttributeIcons> attibuteIcons;

	public bool shuffleDecksAtStart;

	public bool showFPS = false;
	public bool debugViewBotHand = false;
	public bool highlightBotActions = false;

	public bool debugDisableMulligan = false;


	public CardRepresentation cardRepresentation;

	/// <summary>
	/// The Range attributes bound these values only in the inspector; code that writes the fields
	/// is not held to those ranges.
	/// </summary>
	[Range(2, 10)] public int playerInGameMaxCardCount = 4;
	[Range(2, 4)] public int playerInGameEncountersMaxCardCount = 4;
	[Range(1, 4)] public int playerTurnPlayCardsCount = 2;
	[Range(3, 10)] public int playerMaxInHandCards = 3;
	[Range(1, 8)] public int playerCardsStartGameDrawCountFirst = 1;
	[Range(1, 8)] public int playerCardsStartGameDrawCountSecond = 1;
	[Range(1, 3)] public int playerCardsStartRoundDrawCount = 1;
	[Range(20, 1)] public int maxStats = 10;
	[Range(5, 1000)] public int maxMana = 100;
	[Range(1, 100)] public int startMana = 1;

	[Range(1, 10)] public int maxIngameNotificationQueueSize = 4;
	[Range(0.5f, 10.0f)] public float selectTargetDelayedMessage = 2.0f;

	public bool useLocations = true;
	[Range(2, 5)] public int mulliganCardCount = 3;

	[Range(0.5f, 10.0f)] public float botPlayPresentCardDuration = 3.0f;

	public List<ColorSelectEntry> selectionColors;

	public Sprite GetAttributeIcon(AttType attType)
	{
		// Yields null both when no entry matches and when the matching entry has no icon set.
		AttributeIcons entry = attibuteIcons.Find(ai => ai.type == attType);
		return entry == null ? null : entry.icon;
	}

	public ColorSelectEntry GetSelectionConfigEntry(SelectionContextId contextId)
	{
		// Returns null when the context has no entry.
		return selectionColors.Find(cse => cse.contextId == contextId);
	}

	[System.Serializable]
	public class ColorSelectEntry
	{
		public SelectionContextId contextId;
		public Color primaryMainColorA;
		public Color primaryMainColorB;
		public Color secondaryMainColorA;
		public Color secondaryMainColorB;
	}
}
