/*
 * Queues notification messages and shows them one at a time. PushMenuMessage appends an entry and
 * starts it at once if the queue was empty; Update starts the next head entry after the previous
 * one is removed. StartEntry lays out the text and background and enables the animator. The
 * fade-out fires through onFadeOutAnim, from NotificationFadeOutAnim for ordinary entries or after
 * animTime seconds through WaitForAnim. NotificationAnimFinished removes the head and hides the
 * widget once the queue is empty. yOffset, hasTextBackground and animTime are shared by all
 * entries, so the latest push's values apply to whichever entry starts next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class GenericNotificationWidget : Gfx2DComponent
{
	public Gfx2DMesh_Text textMessage;
	public Animator animator;
	public UnityEvent onFadeOutAnim;

	[HideInInspector]
	public UnityEvent onAnimFinishedCallback;

	public Gfx2DMesh_Sprite textBackground;
	private bool hasTextBackground = false;

	[Range(0,1)]
	private float yOffset = 0.5f;
	public bool useTextBackground = true;
	private float textOffsetY = 25.0f;

	/// <summary>
	/// -1 means no timed fade-out; PushMenuMessage and Update start WaitForAnim only when this
	/// differs from -1.
	/// </summary>
	private float animTime = -1.0f;

	private List<Entry> entries = new List<Entry>();

	void OnEnable()
	{
		// StartEntry switches the object off and on, which runs this; the animator stays off until
		// the end of StartEntry turns it back on.
		animator.enabled = false;
	}
	
	void OnDisable()
	{

	}

	public void SetNotificationFinishedCallback(UnityEvent animFinishedCallback)
	{
		onAnimFinishedCallback = animFinishedCallback;
	}

	public void NotificationFadeOutAnim()
	{
		if(entries.Count > 0)
		{
			Entry entry = entries[0];
			
			// Entries with a custom exit time ignore this call; they fade through WaitForAnim or
			// ForceCloseNotification.
			if (entry.running && !entry.hasCustomExitTime)
			{
				onFadeOutAnim.Invoke();
			}
		}
	}

	public void NotificationAnimFinished()
	{
		if(onAnimFinishedCallback != null)
			onAnimFinishedCallback.Invoke();

		// Must only run while an entry is queued, because RemoveAt(0) on an empty list throws.
		entries.RemoveAt(0);
		
		if(entries.Count <= 0)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if(entries.Count > 0)
		{
			Entry entry = entries[0];

			// After the head is removed, the new head has running false, so it starts here on the
			// next frame.
			if (!entry.running)
			{
				StartEntry(entry);
					
				entry.running = true;

				if(animTime != -1 && entry.hasCustomExitTime)
				{
					StartCoroutine(WaitForAnim());
				}
			}
		}
	}


	public void PushMenuMessage(string text, bool _hasTextBackground = true, float _yOffset = 0.5f, bool hasCustomExitTime = false, float _animTime = -1.0f)
	{
		yOffset = _yOffset;
		hasTextBackground = _hasTextBackground;
		animTime = _animTime;

		if(entries == null)
		{
			entries = new List<Entry>();
		}
		
		// Only the last queued text is compared: pushing "A","A" keeps one entry, but "A","B","A"
		// keeps three. The shared fields above are still overwritten on an early return.
		if(entries.Count > 0 && entries[ entries.Count - 1].text == text)
		{
			return;
		}
		entries.Add(new Entry(text, hasCustomExitTime));

		// A count of 1 means nothing was showing, so this entry starts now instead of waiting for
		// Update.
		if(entries.Count == 1)
		{
			StartEntry(entries[0]);

			if(animTime != -1 && hasCustomExitTime)
			{
				StartCoroutine(WaitForAnim());
			}
		}
	}

	private void StartEntry(Entry entry)
	{
		gameObject.SetActive(false);
		
		entry.running = true;
		gameObject.SetActive(true);
		textMessage.gameObject.SetActive(false);

		textMessage.SetText(entry.text);

		textMessage.gameObject.SetActive(true);

		float parentHeight  = Rect2D.height;
		float metersInHeight= textMessage.Rect2D.height;
		float backHeight    = textBackground.Rect2D.height;

		// Centres by yOffset in the free space: with a parent height of 400, a text height of 100
		// and yOffset 0.5, y is 150; a 200-high background sits at (400-200)*0.5+25 = 125.
		textMessage.Rect2D.position = new Vector2(textMessage.Rect2D.position.x, (parentHeight - metersInHeight) * yOffset);
		textBackground.Rect2D.position = new Vector2(textBackground.Rect2D.position.x, (parentHeight - backHeight)* yOffset + textOffsetY);

		Bounds bounds = textMessage.GetMeshBounds();
		Vector2 textSize = Vector2.Scale(textMessage.Rect2D.GetVirtualSize(), bounds.size);
		// The background height is the measured text height plus textOffsetY of padding above and
		// below, so text 60 high gives 60+50 = 110.
		Vector3 newBackSize = new Vector2(textBackground.Rect2D.size.x, textSize.y + 2.0f * textOffsetY);

		textBackground.Rect2D.size = newBackSize;

		if( hasTextBackground )
		{
			textBackground.gameObject.SetActive(true);
		}
		else
		{
			textBackground.gameObject.SetActive(false);
		}
		textBackground.Rect2D.RefreshLayout();
		textMessage.Rect2D.RefreshLayout();
		GetComponent<Gfx2DRect>().RefreshLayout();

		animator.enabled = true;
	}

	/// <summary>
	/// Clears the queue without invoking onAnimFinishedCallback.
	/// </summary>
	public void Reset()
	{
		if(entries != null)
		{
			entries.Clear();
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Unity stops coroutines when the object is deactivated; both callers start this one after
	/// StartEntry has reactivated the object.
	/// </summary>
	public IEnumerator WaitForAnim()
	{
		yield return new WaitForSeconds(animTime);
		onFadeOutAnim.Invoke();
	}

	public void ForceCloseNotification()
	{
		onFadeOutAnim.Invoke();
	}

	private class Entry
	{
		public string text;
		public bool running;
		public bool hasCustomExitTime;

		public Entry(string text_, bool _hasCustomExitTime = false) 
		{
			text = text_;
			running = false;
			hasCustomExitTime = _hasCustomExitTime;
		}
	}
}
