using UnityEngine;

/// <summary>
/// A canvas of fixed size in its own units, scaled uniformly to fit inside the camera view and
/// aligned by m_alignment.
/// </summary>
[ExecuteInEditMode]
public class Gfx2DCanvas : Gfx2DElement
{
	public Camera theCamera;

	[SerializeField]
	protected Vector2 m_alignment = Vector2.one * 0.5f;

	public float distanceToCamera = 100f;

	/// <summary>
	/// Holds the view size in world units, not pixels. Update compares against it to detect a
	/// resize.
	/// </summary>
	private Vector2 m_oldScreenResolution = new Vector2(1280f, 720f);

	/// <summary>
	/// Starts different from the default alignment, so the first Update always resizes.
	/// </summary>
	private Vector2 m_oldAlignment = Vector2.zero;

	public float screenWidth
	{
		get
		{
			// The orthographic size is half the view height, in world units.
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
	/// The visible screen in canvas units: the canvas extended along one axis to the camera aspect.
	/// Canvas 1280x720 with aspect 1.333 gives 1280x960.
	/// </summary>
	public Vector2 realScreenSize
	{
		get
		{
			float aspect = this.theCamera.aspect;
			float num = base.size.x / base.size.y;
			if (num > aspect)
			{
				return new Vector2(base.size.x, base.size.x / aspect);
			}
			return new Vector2(base.size.y * aspect, base.size.y);
		}
	}

	/// <summary>
	/// Always keeps the canvas width, whichever axis actually limits the fit.
	/// </summary>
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
		// Makes the view height equal the canvas height in world units.
		this.theCamera.orthographicSize = base.size.y * 0.5f;
		this.OnResize();
	}

	private void OnApplicationFocus(bool focusStatus)
	{
	}

	/// <summary>
	/// Scales the canvas to fit the view and puts the leftover space on each axis by m_alignment.
	/// localScale makes one local unit span the whole displayed canvas.
	/// </summary>
	private void OnResize()
	{
		this.m_oldScreenResolution = new Vector2(this.screenWidth, this.screenHeight);
		float num = base.size.x / base.size.y;
		float num2 = 1f;
		if (num > this.screenAspectRatio)
		{
			num2 = this.screenWidth / base.size.x;
		}
		else
		{
			num2 = this.screenHeight / base.size.y;
		}
		Vector2 vector = base.size * num2;
		float num3 = (this.screenWidth - vector.x) * this.m_alignment.x;
		float num4 = (this.screenHeight - vector.y) * this.m_alignment.y;
		// Relative to the camera, whose view is centred, so -half moves to the bottom-left. The z
		// value places the canvas in front of the camera.
		base._transform.localPosition = new Vector3(-this.screenWidth * 0.5f + num3, -this.screenHeight * 0.5f + num4, this.distanceToCamera);
		base._transform.localScale = new Vector3(num2 * base.size.x, num2 * base.size.y, 1f);
		this.UpdateChildren();
	}

	public override void UpdateChildren()
	{
		base.UpdateChildren();
		int childCount = base._transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Gfx2DRect component = base._transform.GetChild(i).GetComponent<Gfx2DRect>();
			if (component != null && component.gameObject.activeInHierarchy && component.enabled)
			{
				component.RefreshLayout();
			}
		}
	}

	/// <summary>
	/// Reverses the same fit in pixels. Canvas 1280x720 on 1920x1080 pixels gives scale 1.5 and no
	/// offset, so (960,540) maps to (640,360).
	/// </summary>
	public Vector2 ScreenToCanvas(Vector2 point)
	{
		float pixelWidth = (float)this.theCamera.pixelWidth;
		float pixelHeight = (float)this.theCamera.pixelHeight;
		float num = base.size.x / base.size.y;
		float num2 = 1f;
		if (num > this.screenAspectRatio)
		{
			num2 = pixelWidth / base.size.x;
		}
		else
		{
			num2 = pixelHeight / base.size.y;
		}
		Vector2 vector = base.size * num2;
		float num3 = (pixelWidth - vector.x) * this.m_alignment.x;
		float num4 = (pixelHeight - vector.y) * this.m_alignment.y;
		return new Vector2((point.x - num3) / num2, (point.y - num4) / num2);
	}

	public Vector2 CanvasToScreen(Vector2 point)
	{
		float pixelWidth = (float)this.theCamera.pixelWidth;
		float pixelHeight = (float)this.theCamera.pixelHeight;
		float num = base.size.x / base.size.y;
		float num2 = pixelWidth / pixelHeight;
		float num3 = 1f;
		if (num > num2)
		{
			num3 = pixelWidth / base.size.x;
		}
		else
		{
			num3 = pixelHeight / base.size.y;
		}
		Vector2 vector = base.size * num3;
		float num4 = (pixelWidth - vector.x) * this.m_alignment.x;
		float num5 = (pixelHeight - vector.y) * this.m_alignment.y;
		return new Vector2(point.x * num3 + num4, point.y * num3 + num5);
	}

	public Vector2 GetScreenOffset()
	{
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
		// OnResize positions in camera-local space, so the canvas is kept under the camera.
		if (base._transform.parent != this.theCamera.transform)
		{
			base._transform.SetParent(this.theCamera.transform);
		}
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
