/*
 * Keeps the sibling Gfx2DRect at a fixed width-to-height ratio. The rect is sized from its own
 * width or height, from a given or native dimension, or by fitting inside or covering its parent,
 * the canvas or the visible screen. OnUpdate sizes and moves the rect in one pass, shifting it by
 * the gap between its current and wanted minimum corner. UpdateSize and UpdatePosition split that
 * work in two. UpdatePosition reads the size already on the rect, so it places the new size only
 * when it runs after UpdateSize.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DAspectRatioFilter : Gfx2DComponent, IGfx2DLayoutComponent
{
	/// <summary>
	/// The free modes keep the rect's current width or height and derive the other side. The
	/// reference modes take referenceDimension as that side. fitInParent and envelopeParent fit
	/// inside or cover the target, and fitToScreen copies the visible screen and ignores
	/// aspectRatio.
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
	/// Width divided by height, so a 16:9 box is about 1.777; with useNativeSize it is overwritten
	/// on every update.
	/// </summary>
	public float aspectRatio;

	/// <summary>
	/// Side length used by the reference modes. The free modes overwrite it with the rect's current
	/// width or height, and useNativeSize overwrites it with the native dimension.
	/// </summary>
	public float referenceDimension;

	public bool useNativeSize;

	/// <summary>
	/// Consulted only when the rect has no parent rect: true targets the visible screen area, false
	/// the canvas size.
	/// </summary>
	public bool preferScreenSize = true;

	[Tooltip("For fitting inside or enveloping the parent, the alignment specifies how the alignment to the parent should be made: (0, 0) = bottom-left, (1, 1) = top-right")]
	public Vector2 alignment = new Vector2(0.5f, 0.5f);

	public void OnUpdate()
	{
		Gfx2DRect rect2D = base.GetComponent<Gfx2DRect>();
		Vector2 nativeSize;
		// A native size of 64x32 gives aspectRatio 2; the reference modes below reuse the native
		// size.
		if (this.useNativeSize)
		{
			nativeSize = rect2D.GetNativeSize();
			this.aspectRatio = nativeSize.x / nativeSize.y;
		}
		else
		{
			nativeSize = Vector2.one;
		}
		// Guards the divisions by aspectRatio below; fitToScreen never uses the ratio, so it
		// passes.
		if (Mathf.Abs(this.aspectRatio) < 0.0001f && this.mode != Gfx2DAspectRatioFilter.ModeEnum.fitToScreen)
		{
			Debug.Log("Gfx2DAspectRatioFilter not properly configured!! Please set aspectRatio if mode is not fitToScreen. Object Name: " + base.gameObject.name);
			return;
		}
		switch (this.mode)
		{
		// Keeps the current width: width 300 with ratio 1.5 gives height 200.
		case Gfx2DAspectRatioFilter.ModeEnum.freeWidth:
			this.referenceDimension = rect2D.size.x;
			rect2D.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.freeHeight:
			this.referenceDimension = rect2D.size.y;
			rect2D.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			return;
		// With a native size of 64x32 the rect becomes 64x32; otherwise the height is
		// referenceDimension and the width follows.
		case Gfx2DAspectRatioFilter.ModeEnum.referenceHeight:
			if (this.useNativeSize)
			{
				this.referenceDimension = nativeSize.y;
			}
			rect2D.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceWidth:
			if (this.useNativeSize)
			{
				this.referenceDimension = nativeSize.x;
			}
			rect2D.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			return;
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			// Without a parent rect, the target is the canvas area at origin (0,0). With
			// preferScreenSize it is the visible screen instead, whose bottom-left corner
			// ScreenToCanvas maps from pixel (0,0).
			if (parentRect == null)
			{
				Vector2 size = rect2D.canvas.size;
				float targetAspect = size.x / size.y;
				float originX = 0f;
				float originY = 0f;
				if (this.preferScreenSize)
				{
					targetAspect = rect2D.canvas.screenAspectRatio;
					Vector2 screenOrigin = rect2D.canvas.ScreenToCanvas(Vector2.zero);
					originX = screenOrigin.x;
					originY = screenOrigin.y;
					size = rect2D.canvas.realScreenSize;
				}
				// An element narrower than the target fills the height, and alignment.x splits the
				// spare width. Otherwise it fills the width, and alignment.y splits the spare
				// height.
				if (this.aspectRatio < targetAspect)
				{
					rect2D.size = new Vector2(size.y * this.aspectRatio, size.y);
					float spareWidth = size.x - rect2D.size.x;
					float offsetX = spareWidth * this.alignment.x;
					Rect ownRect = rect2D.GetRect();
					// Adding the difference between the wanted and current minimum corner moves
					// the rect whatever its pivot is.
					rect2D.position += new Vector2(originX + offsetX - ownRect.xMin, originY - ownRect.yMin);
				}
				else
				{
					rect2D.size = new Vector2(size.x, size.x / this.aspectRatio);
					float spareHeight = size.y - rect2D.size.y;
					float offsetY = spareHeight * this.alignment.y;
					Rect ownRect = rect2D.GetRect();
					rect2D.position += new Vector2(originX - ownRect.xMin, originY + offsetY - ownRect.yMin);
				}
			}
			else
			{
				Vector2 parentSize = parentRect.size;
				float parentAspect = parentSize.x / parentSize.y;
				// Parent 200x100 with ratio 1 gives size 100x100 and spare width 100, so alignment
				// 0.5 puts the left edge 50 units right of the parent's.
				if (this.aspectRatio < parentAspect)
				{
					rect2D.size = new Vector2(parentSize.y * this.aspectRatio, parentSize.y);
					float spareWidth = parentSize.x - rect2D.size.x;
					float offsetX = spareWidth * this.alignment.x;
					Rect ownRect = rect2D.GetRect();
					Rect parentArea = parentRect.GetRect();
					rect2D.position += new Vector2(offsetX + parentArea.xMin - ownRect.xMin, parentArea.yMin - ownRect.yMin);
				}
				else
				{
					rect2D.size = new Vector2(parentSize.x, parentSize.x / this.aspectRatio);
					float spareHeight = parentSize.y - rect2D.size.y;
					float offsetY = spareHeight * this.alignment.y;
					Rect ownRect = rect2D.GetRect();
					Rect parentArea = parentRect.GetRect();
					rect2D.position += new Vector2(parentArea.xMin - ownRect.xMin, offsetY + parentArea.yMin - ownRect.yMin);
				}
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			if (parentRect == null)
			{
				Vector2 size = rect2D.canvas.size;
				float targetAspect = size.x / size.y;
				float originX = 0f;
				float originY = 0f;
				if (this.preferScreenSize)
				{
					targetAspect = rect2D.canvas.screenAspectRatio;
					Vector2 screenOrigin = rect2D.canvas.ScreenToCanvas(Vector2.zero);
					originX = screenOrigin.x;
					originY = screenOrigin.y;
					size = rect2D.canvas.realScreenSize;
				}
				// The comparison is reversed from fitInParent, so the matched side is the one that
				// makes the rect overhang the target.
				if (this.aspectRatio > targetAspect)
				{
					rect2D.size = new Vector2(size.y * this.aspectRatio, size.y);
					float spareWidth = size.x - rect2D.size.x;
					float offsetX = spareWidth * this.alignment.x;
					Rect ownRect = rect2D.GetRect();
					rect2D.position += new Vector2(originX + offsetX - ownRect.xMin, originY - ownRect.yMin);
				}
				else
				{
					rect2D.size = new Vector2(size.x, size.x / this.aspectRatio);
					float spareHeight = size.y - rect2D.size.y;
					float offsetY = spareHeight * this.alignment.y;
					Rect ownRect = rect2D.GetRect();
					rect2D.position += new Vector2(originX - ownRect.xMin, originY + offsetY - ownRect.yMin);
				}
			}
			else
			{
				Vector2 parentSize = parentRect.size;
				float parentAspect = parentSize.x / parentSize.y;
				// Parent 100x100 with ratio 2 gives size 200x100 and spare width -100, so
				// alignment 0.5 gives -50 and 50 units hang over each side.
				if (this.aspectRatio > parentAspect)
				{
					rect2D.size = new Vector2(parentSize.y * this.aspectRatio, parentSize.y);
					float spareWidth = parentSize.x - rect2D.size.x;
					float offsetX = spareWidth * this.alignment.x;
					Rect ownRect = rect2D.GetRect();
					Rect parentArea = parentRect.GetRect();
					rect2D.position += new Vector2(offsetX + parentArea.xMin - ownRect.xMin, parentArea.yMin - ownRect.yMin);
				}
				else
				{
					rect2D.size = new Vector2(parentSize.x, parentSize.x / this.aspectRatio);
					float spareHeight = parentSize.y - rect2D.size.y;
					float offsetY = spareHeight * this.alignment.y;
					Rect ownRect = rect2D.GetRect();
					Rect parentArea = parentRect.GetRect();
					rect2D.position += new Vector2(parentArea.xMin - ownRect.xMin, offsetY + parentArea.yMin - ownRect.yMin);
				}
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			// Sets the position directly to the screen's bottom-left in canvas units, with no
			// pivot correction.
			Vector2 screenOrigin = rect2D.canvas.ScreenToCanvas(Vector2.zero);
			Vector2 realScreenSize = rect2D.canvas.realScreenSize;
			rect2D.size = realScreenSize;
			rect2D.position = screenOrigin;
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Sizes the rect like OnUpdate but never moves it; the envelope mode differs by taking its
	/// ratio from a Gfx2DMesh when one is present.
	/// </summary>
	public void UpdateSize()
	{
		Gfx2DRect rect2D = base.GetComponent<Gfx2DRect>();
		Vector2 nativeSize;
		if (this.useNativeSize)
		{
			nativeSize = rect2D.GetNativeSize();
			this.aspectRatio = nativeSize.x / nativeSize.y;
		}
		else
		{
			nativeSize = Vector2.one;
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
				this.referenceDimension = nativeSize.y;
			}
			rect2D.size = new Vector2(this.aspectRatio * this.referenceDimension, this.referenceDimension);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.referenceWidth:
			if (this.useNativeSize)
			{
				this.referenceDimension = nativeSize.x;
			}
			rect2D.size = new Vector2(this.referenceDimension, this.referenceDimension / this.aspectRatio);
			break;
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 targetSize = Vector2.one;
			targetSize = parentRect.size;
			// A sibling Gfx2DMesh supplies the ratio used for covering, in place of aspectRatio.
			Gfx2DMesh mesh = base.GetComponent<Gfx2DMesh>();
			float elementAspect = (mesh != null) ? mesh.GetAspectRatio() : this.aspectRatio;
			// If a target side is under 0.001, the size is left as it was, which avoids dividing
			// by near zero.
			if (Mathf.Abs(targetSize.x) < 0.001f || Mathf.Abs(targetSize.y) < 0.001f)
			{
				nativeSize = Vector2.zero;
			}
			else
			{
				float targetAspect = targetSize.x / targetSize.y;
				// Parent 200x100 (ratio 2) with element ratio 1: the height grows to 200, giving
				// 200x200, which covers the parent.
				if (targetAspect > elementAspect)
				{
					targetSize.y = targetSize.x / elementAspect;
				}
				else
				{
					targetSize.x = targetSize.y * elementAspect;
				}
				rect2D.size = targetSize;
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 targetSize = Vector2.one;
			if (parentRect == null)
			{
				targetSize = (this.preferScreenSize ? rect2D.canvas.realScreenSize : rect2D.canvas.size);
			}
			else
			{
				targetSize = parentRect.size;
			}
			if (Mathf.Abs(targetSize.x) < 0.001f || Mathf.Abs(targetSize.y) < 0.001f)
			{
				nativeSize = Vector2.zero;
			}
			else
			{
				float targetAspect = targetSize.x / targetSize.y;
				// Target 200x100 with ratio 4: the height shrinks to 50, giving 200x50. With equal
				// ratios the target size is used unchanged.
				if (targetAspect < this.aspectRatio)
				{
					targetSize.y = targetSize.x / this.aspectRatio;
				}
				else if (targetAspect > this.aspectRatio)
				{
					targetSize.x = targetSize.y * this.aspectRatio;
				}
				rect2D.size = targetSize;
			}
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			Vector2 realScreenSize = rect2D.canvas.realScreenSize;
			rect2D.size = realScreenSize;
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Puts the rect's minimum corner at the parent's minimum corner plus the spare space times
	/// alignment, then adds size times pivot. Parent min (0,0) and size 200x100, rect 100x100,
	/// pivot 0.5, alignment 0.5: x = 0 + 50 + 50 = 100, y = 0 + 0 + 50 = 50.
	/// </summary>
	public void UpdatePosition()
	{
		Gfx2DRect rect2D = base.GetComponent<Gfx2DRect>();
		switch (this.mode)
		{
		case Gfx2DAspectRatioFilter.ModeEnum.fitInParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 spare = parentRect.size - rect2D.size;
			Rect parentArea = parentRect.GetRect();
			float positionX = parentArea.xMin + spare.x * this.alignment.x + rect2D.size.x * rect2D.pivot.x;
			float positionY = parentArea.yMin + spare.y * this.alignment.y + rect2D.size.y * rect2D.pivot.y;
			spare.Set(positionX, positionY);
			rect2D.position = spare;
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.envelopeParent:
		{
			Gfx2DRect parentRect = rect2D.parentRect;
			Vector2 spare = parentRect.size - rect2D.size;
			Rect parentArea = parentRect.GetRect();
			float positionX = parentArea.xMin + spare.x * this.alignment.x + rect2D.size.x * rect2D.pivot.x;
			float positionY = parentArea.yMin + spare.y * this.alignment.y + rect2D.size.y * rect2D.pivot.y;
			spare.Set(positionX, positionY);
			rect2D.position = spare;
			break;
		}
		case Gfx2DAspectRatioFilter.ModeEnum.fitToScreen:
		{
			Vector2 screenOrigin = rect2D.canvas.ScreenToCanvas(Vector2.zero);
			rect2D.position = screenOrigin;
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Tells the layout interface this component changes the rect's size but adds no spacing.
	/// </summary>
	public bool HasVariableSize()
	{
		return true;
	}

	public bool HasVariableSpacing()
	{
		return false;
	}

	/// <summary>
	/// Virtual so that derived filters can report laying out their children; this one does not.
	/// </summary>
	public virtual bool IsUpdatingChildren()
	{
		return false;
	}
}
