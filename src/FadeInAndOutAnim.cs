using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fades an object's meshes in or out when its events are invoked.
/// </summary>
public class FadeInAndOutAnim : MonoBehaviour
{
	public float fadeDuration = 0.5f;
	public UnityEvent onFadeIn = new UnityEvent();
	public UnityEvent onFadeOut = new UnityEvent();

	private float alpha = 1.0f;
	private float targetAlpha = 1.0f;

	void Awake()
	{
		onFadeIn.AddListener(() => targetAlpha = 1.0f);
		onFadeOut.AddListener(() => targetAlpha = 0.0f);
	}

	void Update()
	{
		if (alpha == targetAlpha)
			return;
		float step = Time.deltaTime / fadeDuration;
		alpha = targetAlpha > alpha ? Mathf.Min(targetAlpha, alpha + step) : Mathf.Max(targetAlpha, alpha - step);
		Util.SetGfx2DMeshAlphaRec(gameObject, alpha);
	}
}
