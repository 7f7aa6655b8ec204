/*
 * Serializable kinds of playable item; NONE is -1, so CHARACTER is zero and the default.
 */
using System;

[Serializable]
public enum PlayableType {
	NONE = -1,
	CHARACTER,
	CARD,
	SIDE
}
