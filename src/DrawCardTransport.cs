using UnityEngine;

/// <summary>
/// Moves a card from one spot to another over a short time (drawing from a deck, putting back,
/// going to the hand). The square carries both faces of the card; a flip turns it over on the way,
/// from the back to the face, or the other way round when reversed. The callback runs on arrival.
/// </summary>
public class DrawCardTransport : Gfx2DComponent
{
	public Gfx2DRect square;
	public Gfx2DRect card;
	public Gfx2DRect reverseCard;
	/// <summary>
	/// The spot where the transport ends.
	/// </summary>
	public Gfx2DRect end;
	public float duration = 0.5f;
	public float showDuration = 1.0f;

	[System.NonSerialized] public bool hasShow;
	[System.NonSerialized] public bool reverse;
	[System.NonSerialized] public float startAngle;

	private Rect source;
	private Rect target;
	private Gfx2DRect showRect;
	private bool flip;
	private System.Action onArrived;
	private float timeline;
	private bool moving;

	/// <summary>
	/// The card takes the size of sizeRect. With hasShow, it first stops at showRect for a moment.
	/// </summary>
	public void StartTransport(Gfx2DRect sizeRect, Rect source_, Gfx2DRect showRect_, Rect target, System.Action callback, bool flip_)
	{
		source = source_;
		this.target = target;
		showRect = hasShow ? showRect_ : null;
		flip = flip_;
		onArrived = callback;
		timeline = 0.0f;
		moving = true;

		square.size = sizeRect.size;
		end.size = sizeRect.size;
		end.position = target.position;
		end.UpdateFromElement();
		Place(0.0f);
	}

	void Update()
	{
		if (!moving)
			return;

		timeline += Time.deltaTime;
		float total = showRect == null ? duration : 2 * duration + showDuration;
		Place(Mathf.Min(timeline, total) / total);
		if (timeline >= total)
		{
			moving = false;
			if (onArrived != null)
				onArrived();
		}
	}

	/// <summary>
	/// t goes from 0 (at the source) to 1 (at the target).
	/// </summary>
	void Place(float t)
	{
		if (showRect == null)
		{
			square.position = Vector2.Lerp(source.position, target.position, t);
		}
		else
		{
			// Out to the show spot, wait there, then on to the target.
			float total = 2 * duration + showDuration;
			float time = t * total;
			if (time < duration)
				square.position = Vector2.Lerp(source.position, showRect.position, time / duration);
			else if (time < duration + showDuration)
				square.position = showRect.position;
			else
				square.position = Vector2.Lerp(showRect.position, target.position, (time - duration - showDuration) / duration);
		}
		square.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(startAngle, 0.0f, t));

		bool faceShown = flip ? (reverse ? t < 0.5f : t >= 0.5f) : !reverse;
		card.gameObject.SetActive(faceShown);
		reverseCard.gameObject.SetActive(!faceShown);
		square.UpdateFromElement();
	}
}
