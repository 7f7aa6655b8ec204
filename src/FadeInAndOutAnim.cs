using UnityEngine.Events;

/// <summary>
/// Fades an object's meshes in or out when its events are invoked.
/// </summary>
public class FadeInAndOutAnim : FadeObjectInOut
{
	public UnityEvent onFadeIn = new UnityEvent();
	public UnityEvent onFadeOut = new UnityEvent();

	void Awake()
	{
		onFadeIn.AddListener(FadeIn);
		onFadeOut.AddListener(FadeOut);
	}
}
