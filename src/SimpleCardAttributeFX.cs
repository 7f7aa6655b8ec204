using UnityEngine;

/// <summary>
/// A card effect showing which attribute changed, by its icon, and by how much.
/// </summary>
public class SimpleCardAttributeFX : SimpleCardFX
{
	public Gfx2DMesh_Sprite attributeIcon;

	public void Setup(Gfx2DRect parentRect, Sprite attributeSprite, CardListItem cardItem_, int delta)
	{
		if (attributeIcon != null)
			attributeIcon.SetSprite(attributeSprite);
		Setup(parentRect, cardItem_, delta);
	}
}
