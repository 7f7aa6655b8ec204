/*
 * Serializable comparison operators numbered from MORE (0); NONE (-1) means no comparison.
 */
using System;

[Serializable]
public enum AttrCompareType // comparison operator (greater/less/etc.)
{
	NONE = -1,
	MORE = 0,
	LESS = 1,
	LESS_OR_EQUAL = 2,
	MORE_OR_EQUAL = 3,
	EQUAL = 4,
	ANY = 5
}
