/*
 * Turns each frame's mouse or touch state into canvas-space pointer events and delivers them to
 * registered receivers whose rect contains the pointer. Update samples the device through
 * SetInput, which steps an InputChannel through off, down, pressed, up and back to off, and sets
 * drag and long-press flags against the singleton's thresholds. GetInputType maps each channel's
 * change to one event type. DispatchEvent then sends that event to hit receivers in ascending
 * zOrder, or only to the captor while one is set and active. On release, the first receiver that
 * took the up event also gets endDrag or click. The static register and capture methods do nothing
 * until Awake has set the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// - Canvas Input system -
// Operates in canvas space so that anything runing in screen-space or local
// canvas-space can receive input events.
// - Fires events : pointerDown, pointerUp, pointerClick, longPress, beginDrag,
//   drag, endDrag -
//
// Usage: this can be automatically driven by a Gfx2DCanvas or triggered manually
// upon canvas input.
public class Gfx2DInputManager : MonoBehaviour
{
	/// <summary>
	/// Channel states: down lasts one sample after a press, pressed lasts while the pointer is
	/// held, and up lasts one sample after release before off; invalid ignores a held pointer until
	/// it is released.
	/// </summary>
	public enum InputStatus
	{
		off,
		down,
		pressed,
		up,
		invalid
	};

	public class InputChannel
	{
		public int id;

		private InputStatus m_statusImpl;
		public Vector2 position;
		/// <summary>
		/// Holds the position from the previous pressed sample, so delta is the movement in one
		/// frame.
		/// </summary>
		public Vector2 lastPosition;
		public float startTime;
		public Vector2 startPosition;
		public bool hasMoved;
		/// <summary>
		/// The prior flags hold the previous sample's values, so a flag differs from its prior only
		/// on the sample where it first turns true; that single frame is what fires beginDrag and
		/// longPress.
		/// </summary>
		public bool hasMovedPrior;
		public bool longPress;
		public bool longPressPrior;

		public int userData;
		/// <summary>
		/// Per-frame movement in canvas units at or below which an unchanged pressed sample counts
		/// as no news for GetCurrentInput and GetCurrentInputCount.
		/// </summary>
		public static float s_moveTreshold = 1f;

		public InputStatus status
		{
			get
			{
				return m_statusImpl;
			}
			set
			{
				m_statusImpl = value;
			}
		}

		public Vector2 delta
		{
			get
			{
				return position - lastPosition;
			}
		}

		public Vector2 deltaStart
		{
			get
			{
				return position - startPosition;
			}
		}

		public float duration
		{
			get
			{
				return Time.time - startTime;
			}
		}

        public bool IsValid
        {
            get { return (status != InputStatus.invalid); }
        }

        public void Invalidate()
        {
            status = InputStatus.invalid;
        }

		/// <summary>
		/// Advances the state machine by one sample. With dragTreshold 5, a press at (10,10) goes
		/// off to down and fixes the start point. The next held sample goes to pressed. A later
		/// sample at (16,10) is 6 from the start, so hasMoved turns true while hasMovedPrior is
		/// false. Release goes to up, and the next released sample goes to off.
		/// </summary>
		public void OnInput(bool bDown, Vector2 newPos)
		{
            // An invalidated channel drops held samples, and its first released sample puts it
            // straight to off, so no up is ever produced.
            if(status == InputStatus.invalid)
            {
                if(!bDown)
                    status = InputStatus.off;
                else return;
            }

			if(bDown)
			{
				switch(status)
				{
					case InputStatus.off:
					case InputStatus.up:
					{
						// A new press resets the start point, time and every flag, so the last
						// gesture's drag or long press does not carry over.
						status = InputStatus.down;
						startPosition = newPos;
						position = newPos;
						lastPosition = position;
						startTime = Time.time;
						hasMoved = false;
						longPress = false;
						hasMovedPrior = false;
						longPressPrior = false;
					}
						break;
					case InputStatus.down:
					{
						// The first held sample only moves the channel to pressed, with
						// lastPosition equal to position, so its delta is zero.
						status = InputStatus.pressed;
						position = newPos;
						lastPosition = position;
					}
						break;
					case InputStatus.pressed:
					{
						lastPosition = position;
						position = newPos;

						// hasMoved is measured from the start position rather than per frame, and
						// it stays true until the next press.
						hasMovedPrior = hasMoved;
						if((Vector2.Distance(position, startPosition) >
							Gfx2DInputManager.Instance.dragTreshold))
						{
							hasMoved = true;
						}


						longPressPrior = longPress;
						// A long press needs the pointer to stay inside the drag threshold, so a
						// drag can't become a long press, but a long press can later become a
						// drag.
						if(!hasMoved && ((Time.time - startTime) >=
							Gfx2DInputManager.Instance.longPressTime))
						{
							longPress = true;
						}
					}
						break;
				}
			}
			else
			{
				switch(status)
				{
					// Release takes the final position; the next released sample moves up to off.
					case InputStatus.down:
					case InputStatus.pressed:
						status = InputStatus.up;
						position = newPos;
						break;
					case InputStatus.up:
						status = InputStatus.off;
						break;
				}
			}
		}
	}

	/// <summary>
	/// With a value of 1, only channel 0 exists, so only the first mouse button and the touch with
	/// fingerId 0 are tracked.
	/// </summary>
	private static int s_maxInputChannels = 1;
	InputChannel[] m_inputChannels = new InputChannel[s_maxInputChannels];
    private Gfx2DCanvas m_canvasImpl;

    /// <summary>
    /// Looked up on first use and then cached, from UIManager when it exists and otherwise by a
    /// scene search; if none is found, ScreenPointToCanvas returns zero.
    /// </summary>
    public Gfx2DCanvas canvas
    {
        get {
            if ( m_canvasImpl == null )
            {
                if ( UIManager.Instance != null )
                {
                    m_canvasImpl = UIManager.Instance.canvas;
                }
                else
                {
                    m_canvasImpl = FindObjectOfType<Gfx2DCanvas>();
                }
            }
            return m_canvasImpl;
        }
    }

	public Gfx2DMesh_Text debugText;

	static Gfx2DInputManager ms_instance;
	public static Gfx2DInputManager Instance
	{
		get { return ms_instance; }
	}

	// Only input receiver allowed on the canvas
	Gfx2DInputReceiverBase m_inputCaptor;
    /// <summary>
    /// While this is non-null, CaptureInput ignores new calls; a capture made with a null source
    /// can be overwritten by a later capture.
    /// </summary>
    MonoBehaviour m_captureSource;
	/// <summary>
	/// Registration rejects duplicates by reference, so registering from both OnEnable and Start
	/// leaves one entry.
	/// </summary>
	List<Gfx2DInputReceiverBase> m_receiverList = new List<Gfx2DInputReceiverBase>();


	/// <summary>
	/// Seconds held without passing dragTreshold before longPress is set; dragTreshold is a canvas
	/// distance from the start position.
	/// </summary>
	public float longPressTime = 1;
	public float dragTreshold = 5f;

	void Awake()
	{
		// The first instance wins; a later one destroys only this component and leaves its
		// GameObject.
		if(ms_instance != null)
		{
			DestroyImmediate(this);
		}
		else
		{
			ms_instance = this;
		}
	}

	void OnDisable()
	{
		Util.DumpParentChain(gameObject, "InputManager.OnDisable");
	}

	public static void CaptureInput(Gfx2DInputReceiverBase receiver, MonoBehaviour captureSource)
	{
		if(ms_instance && ms_instance.m_captureSource == null)
		{
            ms_instance.m_inputCaptor = receiver;
            ms_instance.m_captureSource = captureSource;
		}
	}

    /// <summary>
    /// Only the current captor can be released, and only by its capture source unless that source
    /// was null.
    /// </summary>
    public static void ReleaseInput(Gfx2DInputReceiverBase receiver, MonoBehaviour captureSource)
	{
		if(ms_instance && ms_instance.m_inputCaptor == receiver)
		{
			if((ms_instance.m_captureSource == captureSource) || (ms_instance.m_captureSource == null))
			{
				ms_instance.m_inputCaptor = null;
                ms_instance.m_captureSource = null;
			}
		}
	}

    public static void RegisterInputReceiver(Gfx2DInputReceiverBase receiver)
    {
        if (ms_instance == null || receiver == null)
		{
			return;
		}

		if (ms_instance.m_receiverList.Find(x => (object.ReferenceEquals(receiver, x))) != null)
		{
			return;
		}

        ms_instance.m_receiverList.Add(receiver);
	}

    public static void UnregisterInputReceiver(Gfx2DInputReceiverBase receiver)
    {
        if (ms_instance == null || receiver == null)
		{
			return;
		}

        // The capture is dropped only if this receiver captured with itself as source.
        ReleaseInput(receiver, receiver);

		ms_instance.m_receiverList.Remove(receiver);
	}

	// Idx here nails down the idx'th valid input, sorted in ascending id order
	public InputChannel GetCurrentInput(int idx)
	{
		int count = 0;
		// A pointer held still after its long press fired has zero delta and unchanged flags, so
		// it is skipped here.
		for(int i = 0; i < s_maxInputChannels; ++i)
		{
			if(m_inputChannels[i] != null && (m_inputChannels[i].status != InputStatus.off))
			{
				if(m_inputChannels[i].status == InputStatus.pressed)
				{
					//  Filter out leftover pressed until we get another input event
					if((m_inputChannels[i].delta.magnitude <= InputChannel.s_moveTreshold) &&
						(m_inputChannels[i].longPress == m_inputChannels[i].longPressPrior) &&
						(m_inputChannels[i].hasMoved == m_inputChannels[i].hasMovedPrior))
					{
						continue;
					}
				}

                if (count == idx)
				{
					return m_inputChannels[i];
				}

				count += 1;
			}
		}

		return null;
	}

	/// <summary>
	/// Applies the same filter as GetCurrentInput; Update skips dispatch for the frame when this
	/// returns zero.
	/// </summary>
	public int GetCurrentInputCount()
	{
		int count = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{
			if(m_inputChannels[i] != null && (m_inputChannels[i].status != InputStatus.off))
			{
				if(m_inputChannels[i].status == InputStatus.pressed)
				{
					//  Filter out leftover pressed until we get another input event
					if((m_inputChannels[i].delta.magnitude <= InputChannel.s_moveTreshold) &&
						(m_inputChannels[i].longPress == m_inputChannels[i].longPressPrior) &&
						(m_inputChannels[i].hasMoved == m_inputChannels[i].hasMovedPrior))
					{
						continue;
					}
				}

				count += 1;
			}
		}

		return count;
	}

	/// <summary>
	/// Unfiltered: counts every channel that is not off, including invalid and idle pressed ones.
	/// </summary>
	public InputChannel GetActiveInput(int idx)
	{
		int count = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{
			if(m_inputChannels[i] != null && (m_inputChannels[i].status != InputStatus.off))
			{
				if(count == idx)
				{
					return m_inputChannels[i];
				}

				count += 1;
			}
		}

		return null;
	}

	public int GetActiveInputCount()
	{
		int count = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{
			if(m_inputChannels[i] != null && (m_inputChannels[i].status != InputStatus.off))
			{
				count += 1;
			}
		}

		return count;
	}


	/// <summary>
	/// Ids out of range are dropped, and a channel is created with its id on its first sample.
	/// </summary>
	void SetInput(int id, bool bDown, Vector2 pos)
	{
        if (id < 0 || id >= s_maxInputChannels)
		{
			return;
		}

		if(m_inputChannels[id] == null)
		{
			m_inputChannels[id] = new InputChannel();
			m_inputChannels[id].id = id;
		}

		m_inputChannels[id].OnInput(bDown, pos);
	}

	void UpdateMouse()
	{
		for(int i = 0; i < s_maxInputChannels; ++i)
		{
			// Mouse button i feeds channel i every frame, so a release arrives as a not-down
			// sample.
			SetInput(i, Input.GetMouseButton(i), ScreenPointToCanvas(Input.mousePosition));
		}
	}

	Vector2 ScreenPointToCanvas(Vector2 point)
    {
        if ( canvas == null ) return Vector2.zero;
        return canvas.ScreenToCanvas(point);
	}

	/// <summary>
	/// Marks the gesture as moved, so its release sends endDrag instead of click.
	/// </summary>
	public void InvalidateTap(InputChannel inputChannel)
	{
		inputChannel.hasMoved = true;
	}

	void UpdateMultiTouch()
	{
		int updatedChans = 0;

		int count = Mathf.Min(s_maxInputChannels, Input.touchCount);
		for(int i = 0; i < count; ++i)
        {
			Touch t = Input.GetTouch(i);
			if(t.fingerId >= s_maxInputChannels)
			{
				continue;
			}

			// The Ended and Canceled phases count as not down.
			SetInput(t.fingerId, (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled), ScreenPointToCanvas(t.position));
			m_inputChannels[t.fingerId].userData = t.fingerId;

			updatedChans |= 1 << i;
		}

        // Channels that got no touch this frame are stepped down by hand, from down or pressed to
        // up and from up to off, and keep their last position.
        for(int i = 0; i < s_maxInputChannels; ++i)
		{
			if(m_inputChannels[i] != null && ((updatedChans & (1 << i)) == 0))
			{
				if(m_inputChannels[i].status == InputStatus.down ||
					m_inputChannels[i].status == InputStatus.pressed)
				{
					m_inputChannels[i].status = InputStatus.up;
				}
				else if(m_inputChannels[i].status == InputStatus.up)
				{
					m_inputChannels[i].status = InputStatus.off;
				}
			}
		}
	}

	bool HasInputEvents()
	{
		return GetCurrentInputCount() > 0;
	}

	/// <summary>
	/// On a pressed channel, beginDrag wins on the sample hasMoved turns on. After that comes drag,
	/// while moved and moving more than 0.0001. Then longPress, on the sample it turns on.
	/// Otherwise there is no event.
	/// </summary>
	Gfx2DInputTypeEnum GetInputType(InputChannel inputChannel)
	{
		switch(inputChannel.status)
		{
			case InputStatus.off:
			case InputStatus.invalid:
				return Gfx2DInputTypeEnum.none;
			case InputStatus.down:
				return Gfx2DInputTypeEnum.down;
			case InputStatus.up:
				return Gfx2DInputTypeEnum.up;
			default:
			{
				if(inputChannel.hasMoved != inputChannel.hasMovedPrior)
				{
					return Gfx2DInputTypeEnum.beginDrag;
				}
				else if(inputChannel.hasMoved)
				{
					if(inputChannel.delta.magnitude > 0.0001f)
					{
						return Gfx2DInputTypeEnum.drag;
					}
				}

				if(inputChannel.longPress != inputChannel.longPressPrior)
				{
					return Gfx2DInputTypeEnum.longPress;
				}
			}
			break;
		}

		return Gfx2DInputTypeEnum.none;
	}

	/// <summary>
	/// With no active captor, each receiver's rect is refreshed from its transform and hit-tested,
	/// and the hits are sorted by transform z, lowest first. An active captor gets everything,
	/// whatever the position or event type.
	/// </summary>
	List<Gfx2DInputReceiverBase> GetReceiverList(InputChannel inputChannel, Gfx2DInputTypeEnum inputType)
	{
		List<Gfx2DInputReceiverBase> list = new List<Gfx2DInputReceiverBase>();

		if ((m_inputCaptor == null) || (!m_inputCaptor.gameObject.activeInHierarchy))
		{
			foreach (var receiver in m_receiverList)
			{
				receiver.Rect2D.UpdateFromTransform();
				if (receiver.IsPointInRect(inputChannel.position))
				{
					if (receiver.RegisteredForEvent(inputType))
					{
						list.Add(receiver);
					}
				}
			}

			list.Sort(delegate(Gfx2DInputReceiverBase x, Gfx2DInputReceiverBase y)
			{
				return x.zOrder.CompareTo(y.zOrder);
			});
		}
		else
		{
			list.Add(m_inputCaptor);
		}

		return list;
	}

	/// <summary>
	/// Uses the first active channel without the idle filter, and returns the lowest-z hit or the
	/// captor.
	/// </summary>
	public Gfx2DInputReceiverBase GetReceiverFromPointer(Gfx2DInputTypeEnum inputType)
	{
		InputChannel channel = GetActiveInput(0);
		if(channel == null)
		{
			return null;
		}

		List<Gfx2DInputReceiverBase> receiverList = GetReceiverList(channel, inputType);
		if(receiverList.Count == 0)
		{
			return null;
		}

		return receiverList[0];
	}

	Gfx2DInputReceiverBase DispatchEvent(Gfx2DInputTypeEnum inputType, InputChannel inputChannel, Gfx2DInputReceiverBase preferredReceiver = null)
	{
		// A preferred receiver alone gets the event when it is active, and it is returned even
		// when it is inactive.
		if(preferredReceiver != null)
		{
			if(preferredReceiver.gameObject.activeInHierarchy)
			{
				preferredReceiver.OnReceiveInput(inputChannel, inputChannel.position, inputType);
			}

			return preferredReceiver;
		}

		Gfx2DInputReceiverBase firstReceiver = null;

		List<Gfx2DInputReceiverBase> list = GetReceiverList(inputChannel, inputType);
		int count = list.Count;
		for (int i = 0; i < count; ++i)
		{
			if (!list[i].gameObject.activeInHierarchy)
			{
				continue;
			}

			if (firstReceiver == null)
			{
				firstReceiver = list[i];
			}

			// A true return passes the event to the next receiver; the base receiver returns
			// false, so by default the first receiver consumes it.
			if(!list[i].OnReceiveInput(inputChannel, inputChannel.position, inputType))
			{
				break;
			}
 		}
			
		return firstReceiver;
	}

	/// <summary>
	/// Suppresses all further events from this channel, including the up and click, until the
	/// pointer is released.
	/// </summary>
	public void InvalidateInput(InputChannel inputChannel)
	{
		inputChannel.Invalidate();
	}

	void Update()
	{
		// A present mouse takes precedence, and touch is read only when there is none.
		if(Input.mousePresent)
		{
			UpdateMouse();
		}
		else if(Input.multiTouchEnabled)
		{
			UpdateMultiTouch();
		}

		if(HasInputEvents())
		{
			for(int i = 0; i < s_maxInputChannels; ++i)
			{
				if(m_inputChannels[i] != null && m_inputChannels[i].status != InputStatus.off)
				{
					Gfx2DInputTypeEnum inputType = GetInputType(m_inputChannels[i]);
					if(inputType != Gfx2DInputTypeEnum.none)
					{
						Gfx2DInputReceiverBase firstReceiver = DispatchEvent(inputType, m_inputChannels[i]);

						// The follow-up goes to the first receiver registered for up that took it,
						// without a new hit test; if there was none, the follow-up is hit-tested
						// like any other event.
						if(m_inputChannels[i].status == InputStatus.up)
						{
							if(m_inputChannels[i].hasMoved)
							{
								DispatchEvent(Gfx2DInputTypeEnum.endDrag, m_inputChannels[i], firstReceiver);
							}
							else
							{
								DispatchEvent(Gfx2DInputTypeEnum.click, m_inputChannels[i], firstReceiver);
							}
						}
					}
				}
			}
		}
	}
}
