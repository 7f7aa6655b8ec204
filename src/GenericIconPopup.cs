/*
 * Before the base layout runs, sets the image to the errorAtlas sprite whose name matches the
 * context's spriteId and sets the title text.
 */
using UnityEngine;

public class GenericIconPopup : GenericPopup
{
	public Sprite[] errorAtlas;

	public Gfx2DMesh_Text titleRef;
	public Gfx2DMesh_Sprite imgRef;

	public override void InitLayout () {

		foreach(Sprite spr in errorAtlas)
		{
			if(spr.name == GetContext<GenericIconPopupContext>().spriteId)
			{
				imgRef.SetSprite(spr);
			}
		}

		titleRef.SetText(GetContext<GenericIconPopupContext>().title);

		base.InitLayout();
	}
	
}
