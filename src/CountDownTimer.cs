using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Counts the seconds down from InitCounters' total; the number shows only in the last
/// secondsShown seconds, and onCountDownEnd runs at zero.
/// </summary>
public class CountDownTimer : MonoBehaviour
{
	public Gfx2DMesh_Text counterText;

	public UnityEvent onCountDownEnd = new UnityEvent();

	public float remainingTime;

	private float m_secondsShown;

	private bool m_running;

	public void InitCounters(float totalSeconds, float secondsShown)
	{
		this.remainingTime = totalSeconds;
		this.m_secondsShown = secondsShown;
		this.m_running = true;
		this.ShowCounter();
	}

	private void Update()
	{
		if (!this.m_running)
		{
			return;
		}
		this.remainingTime = Mathf.Max(0f, this.remainingTime - Time.deltaTime);
		this.ShowCounter();
		if (this.remainingTime <= 0f)
		{
			this.m_running = false;
			this.onCountDownEnd.Invoke();
		}
	}

	private void ShowCounter()
	{
		bool show = this.remainingTime <= this.m_secondsShown;
		this.counterText.gameObject.SetActive(show);
		if (show)
		{
			this.counterText.SetText(Mathf.CeilToInt(this.remainingTime).ToString());
		}
	}
}
