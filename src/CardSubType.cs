using System;

[Serializable]
public enum CardSubType
{
	NONE = -1,
    /// <summary>
    /// Agents, Unit and Hero kinds sit in the low range and the others from 100 up; no member is 0.
    /// </summary>
    SOLDIER = 1,    // Agents
	PIRATE = 2,     // Agents
	POLICE = 3,     // Agents
	CONSTRUCT = 4,  // Unit
	SCIENTIST = 5,  // Agents
	DALEK = 6,      // Unit
	HERO = 7,       // Hero cards (no subClass)
	COMPANION = 100,// Church
	OFFICER = 101,  // Agency
	MERCENARY = 102,// Agency
    COMMANDER = 103,// Cult + Agents
    HUMAN = 104,    // For keyword evolution
    TIME_LORD = 105 // For keyword self Cast
}
