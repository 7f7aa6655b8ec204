/*
 * Queues notification texts and shows them one at a time, head first. The push methods append a
 * message unless it equals the last queued text, and start it at once if the queue was empty;
 * Update starts the head whenever it is not yet running. NotificationAnimFinished fires the
 * finished callback, drops the head and hides the widget once the queue is empty, after which
 * Update starts the next entry. NotificationFadeOutAnim fires its event only for a running head
 * without a custom exit time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NotificationWidget : MonoBehaviour
{
	
	public Gfx2DMesh_Text textMessage;
	public Animator animator;

	public UnityEvent onFadeOutAnim;

	[HideInInspector]
	public UnityEvent onAnimFinishedCallback; // Gets called when the notification anim finishes

	private List<Entry> entries = new List<Entry>();

	void OnEnable() {
		// StartEntry reactivates the object, which runs this handler, and enables the animator
		// only afterwards, so just enabling the widget does not start an animation.
		animator.enabled = false;
	}

	void OnDisable() {

	}

	public void SetNotificationFinishedCallback(UnityEvent animFinishedCallback) {
		onAnimFinishedCallback = animFinishedCallback;
	}

	public void NotificationFadeOutAnim() {
		if(entries.Count > 0) {
			Entry entry = entries[0];
			if (entry.running && !entry.hasCustomExitTime) {
				onFadeOutAnim.Invoke();
			}
		}
	}

	public void NotificationAnimFinished() {
		if (onAnimFinishedCallback != null) {
			onAnimFinishedCallback.Invoke();
		}

		entries.RemoveAt(0);
		if (entries.Count <= 0) {
			gameObject.SetActive(false);
		}
	}

	void Update() {
		if(entries.Count > 0) {
			Entry entry = entries[0];
			
			if (entry.running == false) {
				StartEntry(entry);
				entry.running = true;
			}
		}
	}

	public void PushIngameMessage(string text, bool hasCustomExitTime=false) {

		if(entries == null) {
			entries = new List<Entry>();
		}

		// Only consecutive duplicates are dropped: pushing A, B, A keeps all three.
		if(entries.Count > 0 && entries[entries.Count-1].text == text) {
			return;
		}

		entries.Add(new Entry(text, hasCustomExitTime));

		// The oldest entries go first, even a running head; with a cap of 3 and four entries
		// queued, the head is removed and Update starts the new head.
		while(entries.Count > CardGameLogic.Instance.CardGameAsset.maxIngameNotificationQueueSize) {
			entries.RemoveAt(0);
		}

		if(entries.Count == 1) {
			StartEntry(entries[0]);
		}
	}

	public void PushMenuMessage(string text, bool hasCustomExitTime=false) {

		if(entries == null) {
			entries = new List<Entry>();
		}

		if(entries.Count > 0 && entries[entries.Count-1].text == text) {
			return;
		}

		entries.Add(new Entry(text, hasCustomExitTime));

		if(entries.Count == 1) {
			StartEntry(entries[0]);
		}
	}

	void StartEntry(Entry entry) {
		// Force a reset of the animator (the order of things here is crucial)
		gameObject.SetActive(false);
		entry.running = true;
		gameObject.SetActive(true);
		textMessage.SetText(entry.text);

		// Recompute the layout
		GetComponent<Gfx2DRect>().RefreshLayout();

		// Start the anim
		animator.enabled = true;
	}

		
	public void Reset() {	
		if(entries != null) {
			entries.Clear();
		}
		gameObject.SetActive(false);
	}

	private class Entry {
		public Entry(string text_, bool _hasCustomExitTime=false) {
			text = text_;
			running = false;
			hasCustomExitTime = _hasCustomExitTime;
		}
		
		public string text;
		public bool running;
		public bool hasCustomExitTime;
	}
}
