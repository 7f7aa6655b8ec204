using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layout rect. Position and size are in canvas units, the same space for every rect under one
/// canvas. The transform is derived from them: its scale carries the size relative to the parent
/// element and its z the depth (a lower zOffset is nearer the camera).
/// RefreshLayout sizes the tree (own components, then children), places it, then writes the
/// transforms and rebuilds the meshes.
/// </summary>
[ExecuteInEditMode]
public class Gfx2DRect : Gfx2DElement
{
	public float zOffset;

	/// <summary>
	/// Added to the depth of every child rect.
	/// </summary>
	public float childrenZOffset;

	/// <summary>
	/// In a layout group, the share of the spare room this rect takes on each axis (0: none).
	/// </summary>
	public Vector2 flexFactor;

	public Vector2 minSize;

	public bool isMask;
	public int maskId;
	public bool renderMask;
	public bool ignoreMask;

	public Gfx2DRect parentRect
	{
		get
		{
			return base.parentElement as Gfx2DRect;
		}
	}

	public Gfx2DCanvas canvas
	{
		get
		{
			return base.GetComponentInParent<Gfx2DCanvas>();
		}
	}

	/// <summary>
	/// Absolute depth: the parents' depths and children offsets plus zOffset.
	/// </summary>
	public float currentZOffset
	{
		get
		{
			return this.ParentZ() + this.zOffset;
		}
		set
		{
			this.zOffset = value - this.ParentZ();
		}
	}

	private float ParentZ()
	{
		Gfx2DRect parent = this.parentRect;
		return (parent == null) ? 0f : parent.currentZOffset + parent.childrenZOffset;
	}

	/// <summary>
	/// The size the mesh on this object wants (a sprite's pixels), or the current size without one.
	/// </summary>
	public Vector2 GetNativeSize()
	{
		Gfx2DMesh mesh = base.GetComponent<Gfx2DMesh>();
		return (mesh != null) ? mesh.GetNativeSize() : base.size;
	}

	public bool IsCanvasPointInRect(Vector2 canvasPoint)
	{
		return base.GetRect().Contains(canvasPoint);
	}

	public override void RefreshLayout(bool bUpdateMeshes)
	{
		this.UpdateSize();
		this.UpdatePosition();
		base.UpdateFromElementRecursive();
		if (bUpdateMeshes)
		{
			foreach (Gfx2DMesh mesh in base.GetComponentsInChildren<Gfx2DMesh>())
			{
				mesh.OnRefresh();
			}
		}
	}

	/// <summary>
	/// Components that place this rect run before the layout groups that place its children.
	/// </summary>
	private List<IGfx2DLayoutComponent> LayoutComponents(bool groups)
	{
		List<IGfx2DLayoutComponent> list = new List<IGfx2DLayoutComponent>();
		foreach (IGfx2DLayoutComponent comp in base.GetComponents<IGfx2DLayoutComponent>())
		{
			Behaviour behaviour = comp as Behaviour;
			if ((behaviour == null || behaviour.enabled) && comp.IsUpdatingChildren() == groups)
			{
				list.Add(comp);
			}
		}
		return list;
	}

	public void UpdateSize()
	{
		base.size = Vector2.Max(base.size, this.minSize);
		foreach (IGfx2DLayoutComponent comp in this.LayoutComponents(false))
		{
			comp.UpdateSize();
		}
		List<IGfx2DLayoutComponent> groups = this.LayoutComponents(true);
		if (groups.Count == 0)
		{
			base.ForeachChild(delegate(Gfx2DElement child)
			{
				Gfx2DRect rect = child as Gfx2DRect;
				if (rect != null)
				{
					rect.UpdateSize();
				}
			});
		}
		foreach (IGfx2DLayoutComponent group in groups)
		{
			group.UpdateSize();
		}
		base.size = Vector2.Max(base.size, this.minSize);
	}

	public void UpdatePosition()
	{
		Vector2 old = base.position;
		foreach (IGfx2DLayoutComponent comp in this.LayoutComponents(false))
		{
			comp.UpdatePosition();
		}
		// The children keep their place relative to this rect.
		this.MoveChildren(base.position - old);
		List<IGfx2DLayoutComponent> groups = this.LayoutComponents(true);
		if (groups.Count == 0)
		{
			base.ForeachChild(delegate(Gfx2DElement child)
			{
				Gfx2DRect rect = child as Gfx2DRect;
				if (rect != null)
				{
					rect.UpdatePosition();
				}
			});
		}
		foreach (IGfx2DLayoutComponent group in groups)
		{
			group.UpdatePosition();
		}
	}

	/// <summary>
	/// Moves this rect with all its descendants, so a layout group can place an item as a whole.
	/// </summary>
	public void MoveTo(Vector2 newPosition)
	{
		Vector2 delta = newPosition - base.position;
		base.position = newPosition;
		this.MoveChildren(delta);
	}

	private void MoveChildren(Vector2 delta)
	{
		if (delta == Vector2.zero)
		{
			return;
		}
		base.ForeachChild(delegate(Gfx2DElement child)
		{
			Gfx2DRect rect = child as Gfx2DRect;
			if (rect != null)
			{
				rect.MoveTo(rect.position + delta);
			}
		});
	}

	/// <summary>
	/// Writes the transform from position, size and depth. Under a parent element, local (0,0) is
	/// the parent's position and local 1 spans the parent's size.
	/// </summary>
	public override void UpdateFromElement()
	{
		Gfx2DElement parent = base.parentElement;
		Vector3 local;
		Vector3 scale;
		if (parent == null)
		{
			local = new Vector3(base.position.x, base.position.y, this.zOffset);
			scale = new Vector3(base.size.x, base.size.y, 1f);
		}
		else
		{
			Vector2 ps = parent.size;
			Vector2 rel = base.position - parent.position;
			Gfx2DRect parentRect = parent as Gfx2DRect;
			float z = this.zOffset + ((parentRect == null) ? 0f : parentRect.childrenZOffset);
			local = new Vector3(Gfx2DRect.Div(rel.x, ps.x), Gfx2DRect.Div(rel.y, ps.y), z);
			scale = new Vector3(Gfx2DRect.Div(base.size.x, ps.x), Gfx2DRect.Div(base.size.y, ps.y), 1f);
		}
		base._transform.localPosition = local;
		base._transform.localScale = scale;
	}

	/// <summary>
	/// Reads position, size and depth back from a transform that was moved directly. An axis on
	/// which the parent has no size keeps its values.
	/// </summary>
	public override void UpdateFromTransform()
	{
		Gfx2DElement parent = base.parentElement;
		Vector3 local = base._transform.localPosition;
		Vector3 scale = base._transform.localScale;
		if (parent == null)
		{
			base.position = new Vector2(local.x, local.y);
			base.size = new Vector2(scale.x, scale.y);
			this.zOffset = local.z;
			return;
		}
		Vector2 ps = parent.size;
		Vector2 pos = base.position;
		Vector2 sz = base.size;
		if (ps.x != 0f)
		{
			pos.x = parent.position.x + local.x * ps.x;
			sz.x = scale.x * ps.x;
		}
		if (ps.y != 0f)
		{
			pos.y = parent.position.y + local.y * ps.y;
			sz.y = scale.y * ps.y;
		}
		base.position = pos;
		base.size = sz;
		Gfx2DRect parentRect = parent as Gfx2DRect;
		this.zOffset = local.z - ((parentRect == null) ? 0f : parentRect.childrenZOffset);
	}

	private static float Div(float a, float b)
	{
		return (b == 0f) ? a : a / b;
	}
}
