using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A black cover over the UI: StartFade fades it in, StartUnfade out, then the matching callback
/// runs. It is active only while not fully clear.
/// </summary>
public class FadeToBlack : FadeObjectInOut
{
	private UnityAction m_onFaded;

	private UnityAction m_onUnfaded;

	public void StartFade(UnityAction onFaded = null, UnityAction onUnfaded = null)
	{
		this.m_onFaded = onFaded;
		this.m_onUnfaded = onUnfaded;
		base.gameObject.SetActive(true);
		base.FadeIn();
	}

	public void StartUnfade()
	{
		base.FadeOut();
	}

	protected override void OnFadeEnd()
	{
		UnityAction done;
		if (this.alpha > 0f)
		{
			done = this.m_onFaded;
			this.m_onFaded = null;
		}
		else
		{
			done = this.m_onUnfaded;
			this.m_onUnfaded = null;
			base.gameObject.SetActive(false);
		}
		if (done != null)
		{
			done();
		}
	}
}
