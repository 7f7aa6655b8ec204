using UnityEngine;

/// <summary>
/// Fades the meshes under this object: FadeIn takes their alpha to 1 and FadeOut to 0, over
/// fadeTime seconds.
/// </summary>
public class FadeObjectInOut : MonoBehaviour
{
	public float fadeTime = 0.5f;

	public float alpha = 1f;

	protected float m_targetAlpha = 1f;

	public bool isAnimating
	{
		get
		{
			return this.alpha != this.m_targetAlpha;
		}
	}

	public void FadeIn()
	{
		this.m_targetAlpha = 1f;
	}

	public void FadeOut()
	{
		this.m_targetAlpha = 0f;
	}

	protected virtual void OnFadeEnd()
	{
	}

	protected virtual void Update()
	{
		if (!this.isAnimating)
		{
			return;
		}
		this.alpha = Mathf.MoveTowards(this.alpha, this.m_targetAlpha, (this.fadeTime > 0f) ? Time.deltaTime / this.fadeTime : 1f);
		Util.SetGfx2DMeshAlphaRec(base.gameObject, this.alpha);
		if (!this.isAnimating)
		{
			this.OnFadeEnd();
		}
	}
}
