/*
 * Serializable pairing of an attribute type with the sprite shown for it.
 */
using System;
using UnityEngine;

[Serializable]
public class AttributeIcons
{
	public AttType type;

	public Sprite icon;
}
