/*
 * Concrete text modifier with no members, so every inherited virtual stays a no-op.
 */
using UnityEngine;

public class Gfx2DMeshTextModifier_StrokeColor : Gfx2DMeshTextModifier_Base
{
	
}
