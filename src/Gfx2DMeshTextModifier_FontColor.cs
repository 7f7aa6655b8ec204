/// <summary>
/// Abstract text modifier that adds no members of its own to the base.
/// </summary>
public abstract class Gfx2DMeshTextModifier_FontColor : Gfx2DMeshTextModifier_Base {
		
}
