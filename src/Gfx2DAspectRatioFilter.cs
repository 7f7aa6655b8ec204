using System;
using UnityEngine;

/// <summary>
/// Keeps the sibling Gfx2DRect at a fixed width-to-height ratio and, in the parent and screen
/// modes, also places it. It runs in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DAspectRatioFilter : Gfx2DComponent, IGfx2DLayoutComponent
{
	/// <summary>
	/// The free modes keep the rect's current width or height. The reference modes use
	/// referenceDimension. fitToScreen ignores aspectRatio entirely.
	/// </summary>
	public enum ModeEnum
	{
		freeWidth,
		freeHeight,
		referenceWidth,
		referenceHeight,
		fitInParent,
		envelopeParent,
		fitToScreen
	}

	public Gfx2DAspectRatioFilter.ModeEnum mode;

	/// <summary>
	/// Width divided by height, so 2 gives 200x100. It is overwritten from the native size whenever
	/// useNativeSize is set.
	/// </summary>
	public float aspectRatio;

	/// <summary>
	/// The free modes overwrite this with the current size. The reference modes overwrite it with
	/// the native size when useNativeSize is set.
	/// </summary>
	public float referenceDimension;

	public bool useNativeSize;

	public bool preferScreenSize = true;

	[Tooltip("For fitting inside or enveloping the parent, the alignment specifies how the alignment to the parent should be made: (0, 0) = bottom-left, (1, 1) = top-right")]
	public Vector2 alignment = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// Sets size and position in one pass. UpdateSize and UpdatePosition split the same work into
	/// two steps, but their fallbacks differ.
	/// </summary>
	public void OnUpdate()
	{
		Gfx2DRect component = base.GetComponent<Gfx2DRect>();
		Vector2 nativeSize;
		if (this.useNativeSize)
		{
			nativeSize = component.GetNativeSize();
			this.aspectRatio = nativeSize.x / nativeSize.y;
		}
		else
		{
			nativeSize = Vector2.one;
		}
		// A ratio near zero would divide by zero in the width-driven modes, so it stops here.
		// fitToScreen skips the check because it never reads the ratio. Negative ratios pass this
		// check.
		if (Mathf.Abs(this.aspectRatio) < 0.0001f && this.mode != Gfx2DAspectRatioFilter.ModeEnum.fitToScreen)
		{
			Debug.Log("Gfx2DAspectRatioFilter not properly configured!! Please set aspectRatio if mode is not fitToScreen. Object Name: " + base.gameObject.name);
			return;
		}
		switch (this.mode)
		{
		case Gfx2DAspectRatioFilter.ModeEnum.freeWidth:
			this.referenceDimension = component.size.x;
			component.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.freeHeight:
			this.referenceDimension = component.size.y;
			component.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceHeight:
			if (this.useNativeSize)
			{
				this.referenceDimension = nativeSize.y;
			}
			component.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceWidth:
			if (this.useNativeSize)
			{
				this.referenceDimension = nativeSize.x;
			}
			component.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect = component.parentRect;
			if (parentRect == null)
			{
				// With no parent, the target is the canvas. With preferScreenSize it is the
				// visible screen, whose origin in canvas units may be negative.
				Vector2 size = component.canvas.size;
				float num = size.x / size.y;
				float num2 = 0f;
				float num3 = 0f;
				if (this.preferScreenSize)
				{
					num = component.canvas.screenAspectRatio;
					Vector2 vector = component.canvas.ScreenToCanvas(Vector2.zero);
					num2 = vector.x;
					num3 = vector.y;
					size = component.canvas.realScreenSize;
				}
				// A narrower element fills the target height and slides along the spare width.
				// Target 1600x900, ratio 1: size 900x900, spare 700, alignment 0.5 gives 350.
				if (this.aspectRatio < num)
				{
					component.size = new Vector2(size.y * this.aspectRatio, size.y);
					float num4 = size.x - component.size.x;
					float num5 = num4 * this.alignment.x;
					Rect rect = component.GetRect();
					// Adds the gap between the current min corner and the wanted one, so the
					// placement holds for any pivot.
					component.position += new Vector2(num2 + num5 - rect.xMin, num3 - rect.yMin);
				}
				else
				{
					component.size = new Vector2(size.x, size.x / this.aspectRatio);
					float num6 = size.y - component.size.y;
					float num7 = num6 * this.alignment.y;
					Rect rect2 = component.GetRect();
					component.position += new Vector2(num2 - rect2.xMin, num3 + num7 - rect2.yMin);
				}
			}
			else
			{
				Vector2 size2 = parentRect.size;
				float num8 = size2.x / size2.y;
				if (this.aspectRatio < num8)
				{
					component.size = new Vector2(size2.y * this.aspectRatio, size2.y);
					float num9 = size2.x - component.size.x;
					float num10 = num9 * this.alignment.x;
					Rect rect3 = component.GetRect();
					Rect rect4 = parentRect.GetRect();
					component.position += new Vector2(num10 + rect4.xMin - rect3.xMin, rect4.yMin - rect3.yMin);
				}
				else
				{
					component.size = new Vector2(size2.x, size2.x / this.aspectRatio);
					float num11 = size2.y - component.size.y;
					float num12 = num11 * this.alignment.y;
					Rect rect5 = component.GetRect();
					Rect rect6 = parentRect.GetRect();
					component.position += new Vector2(rect6.xMin - rect5.xMin, num12 + rect6.yMin - rect5.yMin);
				}
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect2 = component.parentRect;
			if (parentRect2 == null)
			{
				Vector2 size3 = component.canvas.size;
				float num13 = size3.x / size3.y;
				float num14 = 0f;
				float num15 = 0f;
				if (this.preferScreenSize)
				{
					num13 = component.canvas.screenAspectRatio;
					Vector2 vector2 = component.canvas.ScreenToCanvas(Vector2.zero);
					num14 = vector2.x;
					num15 = vector2.y;
					size3 = component.canvas.realScreenSize;
				}
				// Envelope is the mirror image: the element matches the short side and overflows
				// the other. Spare space is negative, so alignment 0.5 pushes half the overflow
				// past each edge.
				if (this.aspectRatio > num13)
				{
					component.size = new Vector2(size3.y * this.aspectRatio, size3.y);
					float num16 = size3.x - component.size.x;
					float num17 = num16 * this.alignment.x;
					Rect rect7 = component.GetRect();
					component.position += new Vector2(num14 + num17 - rect7.xMin, num15 - rect7.yMin);
				}
				else
				{
					component.size = new Vector2(size3.x, size3.x / this.aspectRatio);
					float num18 = size3.y - component.size.y;
					float num19 = num18 * this.alignment.y;
					Rect rect8 = component.GetRect();
					component.position += new Vector2(num14 - rect8.xMin, num15 + num19 - rect8.yMin);
				}
			}
			else
			{
				Vector2 size4 = parentRect2.size;
				float num20 = size4.x / size4.y;
				if (this.aspectRatio > num20)
				{
					component.size = new Vector2(size4.y * this.aspectRatio, size4.y);
					float num21 = size4.x - component.size.x;
					float num22 = num21 * this.alignment.x;
					Rect rect9 = component.GetRect();
					Rect rect10 = parentRect2.GetRect();
					component.position += new Vector2(num22 + rect10.xMin - rect9.xMin, rect10.yMin - rect9.yMin);
				}
				else
				{
					component.size = new Vector2(size4.x, size4.x / this.aspectRatio);
					float num23 = size4.y - component.size.y;
					float num24 = num23 * this.alignment.y;
					Rect rect11 = component.GetRect();
					Rect rect12 = parentRect2.GetRect();
					component.position += new Vector2(rect12.xMin - rect11.xMin, num24 + rect12.yMin - rect11.yMin);
				}
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			// Position is set to the mapped screen origin directly, not through the rect's min
			// corner as in the other modes.
			Vector2 vector3 = component.canvas.ScreenToCanvas(Vector2.zero);
			Vector2 size5 = component.canvas.realScreenSize;
			component.size = size5;
			component.position = vector3;
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Size only; placement is left to UpdatePosition. envelopeParent here reads parentRect without
	/// a null check, so it needs a parent.
	/// </summary>
	public void UpdateSize()
	{
		Gfx2DRect rect2D = base.GetComponent<Gfx2DRect>();
		Vector2 vector;
		if (this.useNativeSize)
		{
			vector = rect2D.GetNativeSize();
			this.aspectRatio = vector.x / vector.y;
		}
		else
		{
			vector = Vector2.one;
		}
		if (Mathf.Abs(this.aspectRatio) < 0.0001f && this.mode != Gfx2DAspectRatioFilter.ModeEnum.fitToScreen)
		{
			Debug.Log("Gfx2DAspectRatioFilter not properly configured!! Please set aspectRatio if mode is not fitToScreen. Object Name: " + base.gameObject.name);
			return;
		}
		switch (this.mode)
		{
		case Gfx2DAspectRatioFilter.ModeEnum.freeWidth:
			this.referenceDimension = rect2D.size.x;
			rect2D.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.freeHeight:
			this.referenceDimension = rect2D.size.y;
			rect2D.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceHeight:
			if (this.useNativeSize)
			{
				this.referenceDimension = vector.y;
			}
			rect2D.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceWidth:
			if (this.useNativeSize)
			{
				this.referenceDimension = vector.x;
			}
			rect2D.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 vector2 = Vector2.one;
			vector2 = parentRect.size;
			Gfx2DMesh component = base.GetComponent<Gfx2DMesh>();
			// A Gfx2DMesh on the same object supplies the ratio, overriding aspectRatio for this
			// mode only.
			float num = (component != null) ? component.GetAspectRatio() : this.aspectRatio;
			// A parent under 0.001 on either side leaves the size untouched.
			if (Mathf.Abs(vector2.x) < 0.001f || Mathf.Abs(vector2.y) < 0.001f)
			{
				vector = Vector2.zero;
			}
			else
			{
				float num2 = vector2.x / vector2.y;
				if (num2 > num)
				{
					vector2.y = vector2.x / num;
				}
				else
				{
					vector2.x = vector2.y * num;
				}
				rect2D.size = vector2;
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect2 = rect2D.parentRect;
			Vector2 vector3 = Vector2.one;
			if (parentRect2 == null)
			{
				vector3 = (this.preferScreenSize ? rect2D.canvas.realScreenSize : rect2D.canvas.size);
			}
			else
			{
				vector3 = parentRect2.size;
			}
			if (Mathf.Abs(vector3.x) < 0.001f || Mathf.Abs(vector3.y) < 0.001f)
			{
				vector = Vector2.zero;
			}
			else
			{
				float num3 = vector3.x / vector3.y;
				// An equal ratio keeps the target size as it is.
				if (num3 < this.aspectRatio)
				{
					vector3.y = vector3.x / this.aspectRatio;
				}
				else if (num3 > this.aspectRatio)
				{
					vector3.x = vector3.y * this.aspectRatio;
				}
				rect2D.size = vector3;
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			Vector2 realScreenSize2 = rect2D.canvas.realScreenSize;
			rect2D.size = realScreenSize2;
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Both parent modes need a parent. Position is the pivot point: parent xMin + spare *
	/// alignment + size * pivot. Parent xMin 0, width 1000, size 600, alignment 0.5, pivot 0.5
	/// gives 0+200+300=500.
	/// </summary>
	public void UpdatePosition()
	{
		Gfx2DRect rect2D = base.GetComponent<Gfx2DRect>();
		switch (this.mode)
		{
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 vector = parentRect.size - rect2D.size;
			Rect rect3 = parentRect.GetRect();
			float x2 = rect3.xMin + vector.x * this.alignment.x + rect2D.size.x * rect2D.pivot.x;
			float y2 = rect3.yMin + vector.y * this.alignment.y + rect2D.size.y * rect2D.pivot.y;
			vector.Set(x2, y2);
			rect2D.position = vector;
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect2 = rect2D.parentRect;
			Vector2 vector2 = parentRect2.size - rect2D.size;
			Rect rect4 = parentRect2.GetRect();
			float x3 = rect4.xMin + vector2.x * this.alignment.x + rect2D.size.x * rect2D.pivot.x;
			float y3 = rect4.yMin + vector2.y * this.alignment.y + rect2D.size.y * rect2D.pivot.y;
			vector2.Set(x3, y3);
			rect2D.position = vector2;
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			Vector2 vector3 = rect2D.canvas.ScreenToCanvas(Vector2.zero);
			rect2D.position = vector3;
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// The size depends on the parent or screen, so this always reports a variable size.
	/// </summary>
	public bool HasVariableSize()
	{
		return true;
	}

	public bool HasVariableSpacing()
	{
		return false;
	}

	public virtual bool IsUpdatingChildren()
	{
		return false;
	}
}
