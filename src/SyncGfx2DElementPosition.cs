using UnityEngine;

/// <summary>
/// Keeps this object's rect at the position of another element.
/// </summary>
[RequireComponent(typeof(Gfx2DRect))]
public class SyncGfx2DElementPosition : Gfx2DComponent
{
	public Gfx2DElement target;

	protected virtual void LateUpdate()
	{
		if (this.target != null && this.target.position != base.Rect2D.position)
		{
			base.Rect2D.position = this.target.position;
			base.Rect2D.UpdateFromElement();
		}
	}
}
