using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the child rects in cells of the first child's size, columns per row, from the top-left
/// corner inside the padding, paddingSpacing apart on both axes. rows only tells how many rows a
/// page holds. With variableSize the rect fits the filled rows and columns.
/// </summary>
public class Gfx2DLayoutGroupGrid : Gfx2DLayoutGroup
{
	public int columns = 1;

	public int rows = 1;

	public override bool IsUpdatingChildren()
	{
		return true;
	}

	public override void UpdateSize()
	{
		List<Gfx2DRect> children = Gfx2DLayoutGroupHorizontal.ChildRects(base.Rect2D);
		foreach (Gfx2DRect child in children)
		{
			child.UpdateSize();
		}
		if (this.variableSize && children.Count > 0)
		{
			Vector2 cell = children[0].size;
			int cols = Mathf.Min(this.columns, children.Count);
			int filledRows = (children.Count + this.columns - 1) / this.columns;
			base.Rect2D.size = new Vector2(this.paddingLeft + this.paddingRight + cols * cell.x + (cols - 1) * this.paddingSpacing, this.paddingTop + this.paddingBottom + filledRows * cell.y + (filledRows - 1) * this.paddingSpacing);
		}
	}

	public override void UpdatePosition()
	{
		List<Gfx2DRect> children = Gfx2DLayoutGroupHorizontal.ChildRects(base.Rect2D);
		if (children.Count == 0)
		{
			return;
		}
		Rect rect = base.Rect2D.GetRect();
		Vector2 cell = children[0].size;
		for (int i = 0; i < children.Count; i++)
		{
			Gfx2DRect child = children[i];
			float left = rect.xMin + this.paddingLeft + (i % this.columns) * (cell.x + this.paddingSpacing);
			float top = rect.yMax - this.paddingTop - (i / this.columns) * (cell.y + this.paddingSpacing);
			child.MoveTo(new Vector2(left + child.pivot.x * child.width, top - (1f - child.pivot.y) * child.height));
			child.UpdatePosition();
		}
	}
}
