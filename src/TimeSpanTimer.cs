/*
 * Counts a TimeSpan down by frame time and writes it to a text mesh each frame. At zero it fires
 * onTimerZero and disables itself, which stops Update until Init runs again.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class TimeSpanTimer : MonoBehaviour 
{
	public UnityEvent onTimerInit;
	public UnityEvent onTimerZero;

	public Gfx2DMesh_Text text;
    TimeSpan span;
    UnityAction onEnd;

    void Update()
    {
        span -= TimeSpan.FromSeconds(Time.deltaTime);

        if (span <= TimeSpan.Zero)
        {
			onTimerZero.Invoke();
            this.enabled = false;
            span = TimeSpan.Zero;
        }

        text.SetText(ToDisplay());
    }

	public void Init(TimeSpan _span, UnityAction _onEnd = null)
	{
		span = _span;
        this.enabled = true;
        // Only the end callback from the latest Init call stays registered.
        if (onEnd != null)
            onTimerZero.RemoveListener(onEnd);
        onEnd = _onEnd;
        onTimerZero.AddListener(_onEnd);
		onTimerInit.Invoke();
	}

    public string ToDisplay()
    {
        // No zero padding; with days the seconds are dropped, e.g. 1d 2h 3m shows "1:2:3" and 0d
        // 0h 5m 9s shows "0:5:9".
        return (span.Days != 0 ? span.Days.ToString() + ":" : string.Empty)
            + span.Hours
            + ":" + span.Minutes
            + (span.Days == 0 ? ":" + span.Seconds : string.Empty);
    }
}
