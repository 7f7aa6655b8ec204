using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The events a box prefab plays its animations from, one per moment of the opening.
/// </summary>
public class BoxAnimationsComponent : MonoBehaviour
{
	public enum BoxAnimType
	{
		OPEN_BOX,
		TAP_BOX
	}

	[Serializable]
	public class BoxAnimEvent
	{
		public BoxAnimationsComponent.BoxAnimType type;
		public UnityEvent animEvent = new UnityEvent();
	}

	public List<BoxAnimationsComponent.BoxAnimEvent> animEvents = new List<BoxAnimationsComponent.BoxAnimEvent>();

	/// <summary>
	/// The event of that moment, or null when the box has none.
	/// </summary>
	public UnityEvent GetAnimEvent(BoxAnimationsComponent.BoxAnimType type)
	{
		BoxAnimationsComponent.BoxAnimEvent found = this.animEvents.Find((BoxAnimationsComponent.BoxAnimEvent e) => e.type == type);
		return (found == null) ? null : found.animEvent;
	}
}
