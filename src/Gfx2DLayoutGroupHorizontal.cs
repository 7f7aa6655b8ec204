using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines the child rects up from the left edge after paddingLeft, paddingSpacing apart, each
/// centred in the padded height. Children with flexFactor.x share the width the others leave, and
/// flexFactor.y is a fraction of the padded height. With variableSize the width fits the children.
/// </summary>
public class Gfx2DLayoutGroupHorizontal : Gfx2DLayoutGroup
{
	public override bool IsUpdatingChildren()
	{
		return true;
	}

	public override void UpdateSize()
	{
		List<Gfx2DRect> children = Gfx2DLayoutGroupHorizontal.ChildRects(base.Rect2D);
		float innerHeight = base.Rect2D.height - this.paddingTop - this.paddingBottom;
		float fixedWidth = this.paddingSpacing * Mathf.Max(0, children.Count - 1);
		float flexSum = 0f;
		foreach (Gfx2DRect child in children)
		{
			if (child.flexFactor.x > 0f)
			{
				flexSum += child.flexFactor.x;
			}
			else
			{
				fixedWidth += child.width;
			}
		}
		float spare = base.Rect2D.width - this.paddingLeft - this.paddingRight - fixedWidth;
		float total = fixedWidth;
		foreach (Gfx2DRect child in children)
		{
			Vector2 childSize = child.size;
			if (child.flexFactor.x > 0f)
			{
				childSize.x = Mathf.Max(0f, spare) * child.flexFactor.x / flexSum;
				total += childSize.x;
			}
			if (child.flexFactor.y > 0f)
			{
				childSize.y = innerHeight * child.flexFactor.y;
			}
			child.size = childSize;
			child.UpdateSize();
		}
		if (this.variableSize)
		{
			base.Rect2D.width = this.paddingLeft + total + this.paddingRight;
		}
	}

	public override void UpdatePosition()
	{
		Rect rect = base.Rect2D.GetRect();
		float x = rect.xMin + this.paddingLeft;
		float centerY = (rect.yMin + this.paddingBottom + rect.yMax - this.paddingTop) * 0.5f;
		foreach (Gfx2DRect child in Gfx2DLayoutGroupHorizontal.ChildRects(base.Rect2D))
		{
			child.MoveTo(new Vector2(x + child.pivot.x * child.width, centerY + (child.pivot.y - 0.5f) * child.height));
			x += child.width + this.paddingSpacing;
			child.UpdatePosition();
		}
	}

	/// <summary>
	/// The active, enabled child rects in sibling order.
	/// </summary>
	public static List<Gfx2DRect> ChildRects(Gfx2DRect parent)
	{
		List<Gfx2DRect> list = new List<Gfx2DRect>();
		parent.ForeachChild(delegate(Gfx2DElement child)
		{
			Gfx2DRect rect = child as Gfx2DRect;
			if (rect != null)
			{
				list.Add(rect);
			}
		});
		return list;
	}
}
