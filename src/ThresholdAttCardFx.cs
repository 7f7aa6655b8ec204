/// <summary>
/// An effect over a card shown while one of its attributes is above a threshold (stunned while
/// its stun counter runs).
/// </summary>
public class ThresholdAttCardFx : Gfx2DComponent
{
	public int threshold = 0;

	private Gfx2DRect parentRect;
	private AttributeInstance attribute;

	public void Setup(Gfx2DRect parentRect_, AttributeInstance attribute_)
	{
		parentRect = parentRect_;
		attribute = attribute_;
		Refresh();
	}

	public void Refresh()
	{
		bool show = attribute != null && attribute.Value > threshold;
		gameObject.SetActive(show);
		if (show)
		{
			Rect2D.position = parentRect.position;
			Rect2D.size = parentRect.size;
			Rect2D.RefreshLayout();
		}
	}
}
