using System;

[Serializable]
public enum DeckType // the collection/deck of cards associated with this specific player instance
 {
	NONE = -1,
	/// <summary>
	/// No member is 0, so a zeroed field matches no deck kind.
	/// </summary>
	DEFAULT = 1, // the main user's deck
	/// <summary>
	/// Values from 3 up come in pairs, odd for the player and even for the AI of the same mode.
	/// </summary>
	TEST = 2, // mainly for testing
	ADVENTURE_PLAYER = 3,
	ADVENTURE_AI = 4,
	TUTORIAL_PLAYER = 5,
	TUTORIAL_AI = 6,
	PHONECALLS_PLAYER = 7,
	PHONECALLS_AI = 8,
	ARENA_PLAYER = 9,
	ARENA_AI = 10,
	PVP_PLAYER = 11,
	PVP_AI = 12,
    ANOMALY_PLAYER= 13,
    ANOMALY_AI = 14,
    EPISODE_PLAYER = 15,
    EPISODE_AI = 16, 
    TRAINING_PLAYER = 17,
    TRAINING_AI=18
}
