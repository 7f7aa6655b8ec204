/*
 * Holds a 2D element's position, size and pivot. The position is the pivot point, and the covered
 * rectangle follows from all three. Each setter, including the edge setters, marks the element
 * dirty. Subclasses override the empty virtual hooks. ForeachChild and the recursive helpers walk
 * direct child elements that are active and enabled, parent before children.
 */
using UnityEngine;

public class Gfx2DElement : MonoBehaviour
{
	public delegate void ChildDelegate(Gfx2DElement child);

	[SerializeField]
	protected Vector2 m_position;

	[SerializeField]
	protected Vector2 m_size;

	[SerializeField]
	protected Vector2 m_pivot;

	[Header("Virtual Size")]
	public bool useVirtualSize;

	public Vector2 virtualSize;

	public bool useParentSize;

	public Vector2 parentSizeMultiplier = Vector2.one;

	private Transform m_transformImpl;

	private bool m_bElementDirty;

	private Gfx2DElement m_parentElement;

	public Transform _transform
	{
		get
		{
			if (this.m_transformImpl == null)
			{
				this.m_transformImpl = base.transform;
			}
			return this.m_transformImpl;
		}
	}

	private void Start()
	{
		this.m_bElementDirty = false;
	}

	public Vector2 position
	{
		get
		{
			return this.m_position;
		}
		set
		{
			Util.Assert(!float.IsNaN(value.x) && !float.IsNaN(value.y));
			this.m_position = value;
			this.OnChangeElement();
		}
	}

	public Vector2 pivotedPosition
	{
		get
		{
			// This is the minimum corner: position 50, pivot 0.5 and size 100 give 0.
			return new Vector2(this.position.x - this.pivot.x * this.size.x, this.position.y - this.pivot.y * this.size.y);
		}
	}

	public Vector2 size
	{
		get
		{
			return this.m_size;
		}
		set
		{
			Util.Assert(!float.IsNaN(value.x) && !float.IsNaN(value.y));
			this.m_size = value;
			this.OnChangeElement();
		}
	}

	public float width
	{
		get
		{
			return this.m_size.x;
		}
		set
		{
			this.m_size.x = value;
			this.OnChangeElement();
		}
	}

	public float height
	{
		get
		{
			return this.m_size.y;
		}
		set
		{
			this.m_size.y = value;
			this.OnChangeElement();
		}
	}

	public Vector2 pivot
	{
		get
		{
			return this.m_pivot;
		}
		set
		{
			this.m_pivot = value;
			this.OnChangeElement();
		}
	}

	public Gfx2DElement parentElement
	{
		get
		{
			// Looks the parent element up again when the cache is empty or the transform parent
			// has changed; a parent without the component yields null.
			if (this._transform.parent == null)
			{
				this.m_parentElement = null;
			}
			else if (this.m_parentElement == null)
			{
				if (this._transform.parent != null)
				{
					this.m_parentElement = this._transform.parent.GetComponent<Gfx2DElement>();
				}
			}
			else if (!object.ReferenceEquals(this.m_parentElement._transform, this._transform.parent))
			{
				this.m_parentElement = this._transform.parent.GetComponent<Gfx2DElement>();
			}
			return this.m_parentElement;
		}
	}

	public Rect GetRect()
	{
		Rect rect = new Rect();
		rect.xMin = this.position.x - this.size.x * this.pivot.x;
		rect.xMax = rect.xMin + this.size.x;
		rect.yMin = this.position.y - this.size.y * this.pivot.y;
		rect.yMax = rect.yMin + this.size.y;
		return rect;
	}

	public Rect GetScreenRect()
	{
		// The corners are the unit square shifted by the pivot in local space, mapped to world
		// space and then to screen pixels by the UI camera.
		Vector3 localMin = new Vector3(-this.pivot.x, -this.pivot.y);
		Vector3 localMax = new Vector3(1f - this.pivot.x, 1f - this.pivot.y);
		Vector3 screenMin = Gfx2DGameCamera.CameraInstance.uiCamera.WorldToScreenPoint(this._transform.TransformPoint(localMin));
		Vector3 screenMax = Gfx2DGameCamera.CameraInstance.uiCamera.WorldToScreenPoint(this._transform.TransformPoint(localMax));
		return new Rect
		{
			xMin = screenMin.x,
			xMax = screenMax.x,
			yMin = screenMin.y,
			yMax = screenMax.y
		};
	}

	/// <summary>
	/// With useParentSize it recurses up the parents and scales at each step: parent virtual size
	/// 200x100 with multiplier (0.5, 1) gives 100x100.
	/// </summary>
	public Vector2 GetVirtualSize()
	{
		if (this.useVirtualSize)
		{
			if (this.useParentSize)
			{
				return Vector2.Scale(this.parentElement.GetVirtualSize(), this.parentSizeMultiplier);
			}
			return this.virtualSize;
		}
		else
		{
			return this.size;
		}
	}

	public Vector2 GetCenterOffset()
	{
		return this.GetRect().center - this.position;
	}

	public void SetXMin(float xVal, bool bRelative)
	{
		if (bRelative)
		{
			if (this.parentElement == null)
			{
				return;
			}
			// Relative values are fractions of the parent's width measured from the parent's
			// position: parent at 100, width 400 and xVal 0.25 give 200.
			xVal = this.parentElement.position.x + xVal * this.parentElement.width;
		}
		// Keeps the right edge fixed and the pivot at the same fraction. Position 50, pivot 0.5
		// and size 100 give a right edge of 100, and SetXMin(20) then gives size 80 and position
		// 60.
		float rightEdge = this.m_position.x + (1f - this.m_pivot.x) * this.m_size.x;
		this.m_position.x = xVal + (rightEdge - xVal) * this.m_pivot.x;
		this.m_size.x = rightEdge - xVal;
		this.OnChangeElement();
	}

	public void SetXMax(float xVal, bool bRelative)
	{
		if (bRelative)
		{
			if (this.parentElement == null)
			{
				return;
			}
			xVal = this.parentElement.position.x + xVal * this.parentElement.width;
		}
		// Keeps the left edge fixed: the same rect with SetXMax(80) gives size 80 and position 40.
		float leftEdge = this.m_position.x - this.m_pivot.x * this.m_size.x;
		this.m_position.x = leftEdge + (xVal - leftEdge) * this.m_pivot.x;
		this.m_size.x = xVal - leftEdge;
		this.OnChangeElement();
	}

	public void SetYMin(float yVal, bool bRelative)
	{
		if (bRelative)
		{
			if (this.parentElement == null)
			{
				return;
			}
			yVal = this.parentElement.position.y + yVal * this.parentElement.height;
		}
		// Vertical counterpart of SetXMin: it keeps the top edge fixed.
		float topEdge = this.m_position.y + (1f - this.m_pivot.y) * this.m_size.y;
		this.m_position.y = yVal + (topEdge - yVal) * this.m_pivot.y;
		this.m_size.y = topEdge - yVal;
		this.OnChangeElement();
	}

	public void SetYMax(float yVal, bool bRelative)
	{
		if (bRelative)
		{
			if (this.parentElement == null)
			{
				return;
			}
			yVal = this.parentElement.position.y + yVal * this.parentElement.height;
		}
		// Keeps the bottom edge fixed, as SetXMax does for the left edge.
		float bottomEdge = this.m_position.y - this.m_pivot.y * this.m_size.y;
		this.m_position.y = bottomEdge + (yVal - bottomEdge) * this.m_pivot.y;
		this.m_size.y = yVal - bottomEdge;
		this.OnChangeElement();
	}

	public virtual void UpdateChildren()
	{
	}

	public void RefreshLayout()
	{
		this.RefreshLayout(true);
	}

	public virtual void RefreshLayout(bool bUpdateMeshes)
	{
	}

	public static bool EqualsV2(Vector2 v1, Vector2 v2)
	{
		// Exact component comparison with no tolerance.
		return v1.x == v2.x && v1.y == v2.y;
	}

	public static bool EqualsV3(Vector3 v1, Vector3 v2)
	{
		return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
	}

	public virtual void UpdateFromElement()
	{
	}

	public virtual void UpdateFromTransform()
	{
	}

	public static bool IsChildValid(Gfx2DElement child)
	{
		return child != null && child.gameObject.activeInHierarchy && child.enabled;
	}

	/// <summary>
	/// Walks direct children only, skipping any that have no element, are inactive in the hierarchy
	/// or are disabled.
	/// </summary>
	public void ForeachChild(Gfx2DElement.ChildDelegate childDelegate)
	{
		int childCount = this._transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Gfx2DElement child = this._transform.GetChild(i).GetComponent<Gfx2DElement>();
			if (Gfx2DElement.IsChildValid(child))
			{
				childDelegate(child);
			}
		}
	}

	public void UpdateFromTransformDelegate(Gfx2DElement child)
	{
		child.UpdateFromTransformRecursive();
	}

	/// <summary>
	/// Pre-order: this element updates before any of its children.
	/// </summary>
	public void UpdateFromTransformRecursive()
	{
		this.UpdateFromTransform();
		this.ForeachChild(new Gfx2DElement.ChildDelegate(this.UpdateFromTransformDelegate));
	}

	public void UpdateFromElementDelegate(Gfx2DElement child)
	{
		child.UpdateFromElementRecursive();
	}

	public void UpdateFromElementRecursive()
	{
		this.UpdateFromElement();
		this.ForeachChild(new Gfx2DElement.ChildDelegate(this.UpdateFromElementDelegate));
	}

	public virtual void SetParent(Gfx2DElement newParent)
	{
		// A null parent detaches the element to the scene root; UpdateFromElement then runs on
		// this element only, not on its children.
		this._transform.SetParent((newParent == null) ? null : newParent._transform);
		this.UpdateFromElement();
	}

	private void OnChangeElement()
	{
		this.m_bElementDirty = true;
	}
}
