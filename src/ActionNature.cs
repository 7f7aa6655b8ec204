using System;

[Serializable]
public enum ActionNature // helper - so system knows which animation scripted animation to play in Actionhandler's CheckPointSimpleActions
{
	/// <summary>
	/// NONE sits at -1 so the default zero value is NEUTRAL rather than "never handled".
	/// </summary>
	NONE = -1,          // animation never handled
	NEUTRAL = 0,        // none of the below apply
	DAMAGER = 1,        // deal damage (direct or indirect)
	HEALER = 2,         // restore health
	POSITIVE = 3,       // raise attributes for free
	POSITIVE_COST = 4,  // raise attributes, paid from the source
	DAMAGE_ENEMY = 5,   // lower or raise attributes, aimed at the enemy
	DAMAGE_SELF = 6,    // lower attributes, paid by one's own side
}
