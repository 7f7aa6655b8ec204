using UnityEngine;

/// <summary>
/// The hand hint of a continuous drag and drop: it moves from the source card to the target
/// again and again. Without both ends it stays where it was put.
/// </summary>
public class TutorialDnDContinous : Gfx2DComponent
{
	public float moveDuration = 1.0f;
	public float pauseDuration = 0.5f;

	private Gfx2DRect source;
	private Gfx2DRect target;
	private float timeline;

	public void Setup(Gfx2DRect source_, Gfx2DRect target_)
	{
		source = source_;
		target = target_;
		timeline = 0.0f;
	}

	void Update()
	{
		if (source == null || target == null)
			return;

		// One cycle: the move, then a pause on the target.
		timeline = (timeline + Time.deltaTime) % (moveDuration + pauseDuration);
		float t = Mathf.Min(1.0f, timeline / moveDuration);
		Rect2D.position = Vector2.Lerp(source.position, target.position, t);
		Rect2D.UpdateFromElement();
	}
}
