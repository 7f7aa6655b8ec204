/*
 * Parents itself to a camera and makes that camera orthographic, with a view height equal to the
 * canvas height. It scales and offsets its own transform so the whole canvas fits the view, with
 * the spare space split by m_alignment. OnResize does this work and then refreshes each direct
 * child rect. Update reruns it when the camera's view size or the alignment changes.
 * ScreenToCanvas and CanvasToScreen repeat the same fit in pixels to convert points.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gfx2DCanvas : Gfx2DElement
{
	public Camera theCamera;

	/// <summary>
	/// At 0 the spare screen space goes to the right or top of the canvas; at 1 it goes to the left
	/// or bottom.
	/// </summary>
	[SerializeField]
	protected Vector2 m_alignment = Vector2.one * 0.5f;

	public float distanceToCamera = 100f;

	private Vector2 m_oldScreenResolution = new Vector2(1280f, 720f);

	/// <summary>
	/// Starts at zero, so the first Update with any other alignment, such as the default 0.5, runs
	/// OnResize.
	/// </summary>
	private Vector2 m_oldAlignment = Vector2.zero;

	public float screenWidth
	{
		get
		{
			return this.theCamera.aspect * this.theCamera.orthographicSize * 2f;
		}
	}

	public float screenHeight
	{
		get
		{
			return this.theCamera.orthographicSize * 2f;
		}
	}

	public float screenAspectRatio
	{
		get
		{
			return this.screenWidth / this.screenHeight;
		}
	}

	/// <summary>
	/// A 1280x720 canvas under camera aspect 1.5 is wider than the view, so the visible area is
	/// 1280 by 853.3 canvas units.
	/// </summary>
	public Vector2 realScreenSize
	{
		get
		{
			float aspect = this.theCamera.aspect;
			float canvasAspect = base.size.x / base.size.y;
			if (canvasAspect > aspect)
			{
				return new Vector2(base.size.x, base.size.x / aspect);
			}
			return new Vector2(base.size.y * aspect, base.size.y);
		}
	}

	public Vector2 screenSize
	{
		get
		{
			return new Vector2(base.size.x, base.size.x / this.theCamera.aspect);
		}
	}

	private void OnEnable()
	{
		if (this.theCamera == null)
		{
			this.theCamera = Camera.main;
		}
		this.theCamera.transparencySortMode = TransparencySortMode.Orthographic;
		this.theCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
		this.theCamera.orthographic = true;
		// Makes the view exactly as tall in world units as the canvas.
		this.theCamera.orthographicSize = base.size.y * 0.5f;
		this.OnResize();
	}

	private void OnApplicationFocus(bool focusStatus)
	{
	}

	private void OnResize()
	{
		this.m_oldScreenResolution = new Vector2(this.screenWidth, this.screenHeight);
		float canvasAspect = base.size.x / base.size.y;
		float scale = 1f;
		// Orthographic size 360 and aspect 1.5 give a 1080x720 view. A 1280x720 canvas is wider,
		// so scale is 1080/1280 = 0.84375, the canvas covers 1080x607.5, and alignment 0.5 raises
		// it by 56.25.
		if (canvasAspect > this.screenAspectRatio)
		{
			scale = this.screenWidth / base.size.x;
		}
		else
		{
			scale = this.screenHeight / base.size.y;
		}
		Vector2 scaledSize = base.size * scale;
		float offsetX = (this.screenWidth - scaledSize.x) * this.m_alignment.x;
		float offsetY = (this.screenHeight - scaledSize.y) * this.m_alignment.y;
		base._transform.localPosition = new Vector3(-this.screenWidth * 0.5f + offsetX, -this.screenHeight * 0.5f + offsetY, this.distanceToCamera);
		// The scale includes the canvas size, so local coordinates 0 to 1 under this transform
		// span the whole canvas.
		base._transform.localScale = new Vector3(scale * base.size.x, scale * base.size.y, 1f);
		this.UpdateChildren();
	}

	public override void UpdateChildren()
	{
		base.UpdateChildren();
		int childCount = base._transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Gfx2DRect childRect = base._transform.GetChild(i).GetComponent<Gfx2DRect>();
			if (childRect != null && childRect.gameObject.activeInHierarchy && childRect.enabled)
			{
				childRect.RefreshLayout();
			}
		}
	}

	/// <summary>
	/// Inverse of CanvasToScreen: it removes the pixel offset and divides by pixels per canvas
	/// unit.
	/// </summary>
	public Vector2 ScreenToCanvas(Vector2 point)
	{
		float pixelWidth = (float)this.theCamera.pixelWidth;
		float pixelHeight = (float)this.theCamera.pixelHeight;
		float canvasAspect = base.size.x / base.size.y;
		float scale = 1f;
		if (canvasAspect > this.screenAspectRatio)
		{
			scale = pixelWidth / base.size.x;
		}
		else
		{
			scale = pixelHeight / base.size.y;
		}
		Vector2 scaledSize = base.size * scale;
		float offsetX = (pixelWidth - scaledSize.x) * this.m_alignment.x;
		float offsetY = (pixelHeight - scaledSize.y) * this.m_alignment.y;
		return new Vector2((point.x - offsetX) / scale, (point.y - offsetY) / scale);
	}

	public Vector2 CanvasToScreen(Vector2 point)
	{
		float pixelWidth = (float)this.theCamera.pixelWidth;
		float pixelHeight = (float)this.theCamera.pixelHeight;
		float canvasAspect = base.size.x / base.size.y;
		float pixelAspect = pixelWidth / pixelHeight;
		float scale = 1f;
		if (canvasAspect > pixelAspect)
		{
			scale = pixelWidth / base.size.x;
		}
		else
		{
			scale = pixelHeight / base.size.y;
		}
		Vector2 scaledSize = base.size * scale;
		float offsetX = (pixelWidth - scaledSize.x) * this.m_alignment.x;
		float offsetY = (pixelHeight - scaledSize.y) * this.m_alignment.y;
		return new Vector2(point.x * scale + offsetX, point.y * scale + offsetY);
	}

	public Vector2 GetScreenOffset()
	{
		// A 1280x720 canvas with a 1280x853.3 visible area and alignment 0.5 gives (0, 66.7).
		Vector2 result = this.realScreenSize - base.size;
		result.x *= this.m_alignment.x;
		result.y *= this.m_alignment.y;
		return result;
	}

	public override void UpdateFromElement()
	{
		base.UpdateFromElement();
		this.OnResize();
	}

	public override void UpdateFromTransform()
	{
		base.UpdateFromTransform();
		this.OnResize();
	}

	public override void RefreshLayout(bool bUpdateMeshes)
	{
		this.theCamera.orthographicSize = base.size.y * 0.5f;
		this.OnResize();
	}

	private void Update()
	{
		// Reparents whenever the canvas has been moved out from under the camera.
		if (base._transform.parent != this.theCamera.transform)
		{
			base._transform.SetParent(this.theCamera.transform);
		}
		// Exact float comparison against the view size recorded by the last OnResize.
		if (this.screenWidth != this.m_oldScreenResolution.x || this.screenHeight != this.m_oldScreenResolution.y)
		{
			this.OnResize();
		}
		if (!Gfx2DElement.EqualsV2(this.m_alignment, this.m_oldAlignment))
		{
			this.m_oldAlignment = this.m_alignment;
			this.OnResize();
		}
	}
}
