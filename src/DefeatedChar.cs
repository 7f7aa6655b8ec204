using UnityEngine;

/// <summary>
/// The defeat animation played over the losing hero; the callback runs once it has played.
/// </summary>
public class DefeatedChar : Gfx2DComponent
{
	public float duration = 2.0f;

	private System.Action onFinished;
	private float timeline;

	public void SetDefeatedChar(Rect charRect, System.Action onFinished_)
	{
		// Covers the hero: the rect's corner plus the pivot's share of its size.
		Rect2D.size = charRect.size;
		Rect2D.position = charRect.position + new Vector2(Rect2D.pivot.x * charRect.width, Rect2D.pivot.y * charRect.height);
		Rect2D.RefreshLayout();

		onFinished = onFinished_;
		timeline = 0.0f;
	}

	void Update()
	{
		if (onFinished == null)
			return;

		timeline += Time.deltaTime;
		if (timeline >= duration)
		{
			System.Action callback = onFinished;
			onFinished = null;
			callback();
		}
	}
}
