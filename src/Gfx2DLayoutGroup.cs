/*
 * Base layout component that holds padding and spacing values for subclasses. Its size and
 * position hooks are empty, and its variable-size and variable-spacing checks return the matching
 * serialized flags.
 */
using UnityEngine;

public class Gfx2DLayoutGroup : Gfx2DComponent, IGfx2DLayoutComponent
{
	public float paddingTop;

	public float paddingBottom;

	public float paddingLeft;

	public float paddingRight;

	public float paddingSpacing;

	public bool variableSize;

	public bool variableSpacing;

	public virtual void UpdateSize()
	{
	}

	public virtual void UpdatePosition()
	{
	}

	public virtual bool HasVariableSize()
	{
		return this.variableSize;
	}

	public virtual bool HasVariableSpacing()
	{
		return this.variableSpacing;
	}

	public virtual bool IsUpdatingChildren()
	{
		return false;
	}
}
