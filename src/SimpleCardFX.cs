using UnityEngine;

/// <summary>
/// A short effect played over a card (damage, heal, a used charge): it covers the given rect,
/// shows the change, keeps the card marked as playing effects for its duration, then goes away.
/// </summary>
public class SimpleCardFX : Gfx2DComponent
{
	public Gfx2DMesh_Text deltaText;
	public float duration = 1.0f;

	private CardListItem cardItem;
	private float timeline;

	public void Setup(Gfx2DRect parentRect, CardListItem cardItem_, int delta = 0)
	{
		cardItem = cardItem_;
		timeline = 0.0f;

		Rect2D.position = parentRect.position;
		Rect2D.size = parentRect.size;
		Rect2D.RefreshLayout();

		if (deltaText != null)
		{
			// A gain shows its sign, e.g. "+2"; a loss already carries one.
			deltaText.SetText(delta > 0 ? "+" + delta : delta.ToString());
		}

		if (cardItem != null)
			cardItem.m_IsPlayingEffects = true;
	}

	void Update()
	{
		timeline += Time.deltaTime;
		if (timeline >= duration)
			Util.Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (cardItem != null)
			cardItem.m_IsPlayingEffects = false;
	}
}
