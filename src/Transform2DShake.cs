/*
 * Shakes a transform's local position around a captured rest position until a countdown runs out.
 * StartShake sets the countdown and amplitude, and Update offsets the position each frame. With
 * fading, amplitude ramps up from zero, and ramps back down once the remaining time reaches
 * fadeOutDuration. When the shake ends, disables, or is reset, the rest position is restored and
 * any Gfx2DElement on the target refreshes its layout.
 */
using UnityEngine;

public class Transform2DShake : MonoBehaviour 
{
	[Tooltip("If <Transform To Shake> is null, the shake animation will be applied to the default Gfx2DCanvas")]
	public Transform transformToShake;

	[Tooltip("If <Use Perlin Noise> is not checked, then the pos will vary with Random.insideUnitCircle * shakeAmount")]
	public float shakeDuration;
	public float shakeAmount;
	public float decreaseFactor;

	[Header("")]
	[Tooltip("Perlin noise is a pseudo-random pattern of float values generated across a 2D plane (although the technique does generalize to three or more dimensions, this is not implemented in Unity). The noise does not contain a completely random value at each point but rather consists of <waves> whose values gradually increase and decrease across the pattern.")]
	public bool usePerlinNoise;
	public float perlinNoiseScaleFactor;

	[Header("Fade Settings")]
	[Tooltip("Increase / decrease shake amount over time")]
	public bool useFade;
	public float fadeInDuration;
	public float fadeOutDuration;

	Vector3 initialPos;
	float crtShakeDuration;
	float crtShakeAmount;

	float startShakeAmount;
	float endShakeAmount;
	float crtFadeDuration;

	bool shakeCanvas;
	bool fadeIn;
	bool fadeOut;

	/// <summary>
	/// The target is resolved on each start. Its current local position becomes the rest
	/// position, except while a shake runs, whose rest position is kept.
	/// </summary>
	void Init()
	{
		if(transformToShake == null)
			transformToShake = UIManager.Instance.uiCamera.uiCanvasToShake.transform;
		if(!shakeCanvas)
			initialPos = transformToShake.localPosition;
	}

	void Update()
	{
		if(!shakeCanvas || transformToShake == null)
			return;

		if(crtShakeDuration > 0)
		{
			// The fadeOut flag keeps this from re-triggering every frame during the fade-out;
			// without fade, StopShake resets straight away.
			if(crtShakeDuration <= fadeOutDuration && !fadeOut)
			{
				StopShake();
			}

			float shakeAmount = crtShakeAmount;
			if(useFade)
			{
				if((fadeIn && crtFadeDuration < fadeInDuration) || 
					(fadeOut && crtFadeDuration < fadeOutDuration))
				{
					// Example: fadeInDuration 0.5, elapsed 0.25 and shakeAmount 2 give an
					// amplitude of 1.
					shakeAmount = Mathf.Lerp(startShakeAmount, endShakeAmount, 
						crtFadeDuration / (fadeIn ? fadeInDuration : fadeOutDuration));
					crtFadeDuration += Time.deltaTime;

				}
				else
				{
					// A finished fade-in just leaves the full amplitude; a finished fade-out ends
					// the shake and returns before any new offset is applied.
					if(fadeIn)
						fadeIn = false;

					if(fadeOut)
					{
						fadeOut = false;
						shakeCanvas = false;
						ResetValuesAndRefreshCanvas();
						return;
					}
				}
			}

			if(usePerlinNoise)
			{
				// Mathf.PerlinNoise returns values mostly in 0..1, so this offset leans toward
				// positive x and y rather than centering on the rest position.
				transformToShake.localPosition = initialPos + new Vector3(
					Mathf.PerlinNoise(Time.time * perlinNoiseScaleFactor, 0f),
					Mathf.PerlinNoise(0f, Time.time * perlinNoiseScaleFactor),
					0f) * shakeAmount;
			}
			else
			{
				Vector2 v = Random.insideUnitCircle;
				transformToShake.localPosition = initialPos + new Vector3(v.x, v.y, 0f) * shakeAmount;
			}
			// decreaseFactor scales the countdown: shakeDuration 1 with factor 2 lasts about 0.5
			// seconds. The fade timer uses plain deltaTime.
			crtShakeDuration -= Time.deltaTime * decreaseFactor;
		}
		else if(shakeCanvas)
		{
			// Reached when the countdown expires without a completed fade-out, e.g.
			// fadeOutDuration of zero.
			ResetValuesAndRefreshCanvas();
			shakeCanvas = false;
		}
	}

	void OnDisable()
	{
		if(shakeCanvas)
			ResetValuesAndRefreshCanvas();//if the Camera is destroyed, I need to restore the initial pos for the canvas
	}

	public void StartShake()
	{
		Init();
		// Restarting while a shake runs keeps the earlier rest position (see Init) and restarts
		// the countdown.
		crtShakeDuration = shakeDuration;

		shakeCanvas = true;
		crtShakeAmount = shakeAmount;
		if(useFade)
		{
			fadeIn = true;
			startShakeAmount = 0f;
			endShakeAmount = shakeAmount;
			crtFadeDuration = 0;
		}
	}

	/// <summary>
	/// Callable from outside to begin the fade-out early.
	/// </summary>
	public void StopShake()
	{
		if(useFade)
		{
			fadeOut = true;
			startShakeAmount = shakeAmount;
			endShakeAmount = 0f;
			crtFadeDuration = 0;
		}
		else
		{
			ResetValuesAndRefreshCanvas();
		}
	}

	/// <summary>
	/// Leaves shakeCanvas alone; if it is still true, the next Update sees zero remaining time,
	/// resets again and clears it.
	/// </summary>
	public void ResetValuesAndRefreshCanvas()
	{
		if(transformToShake != null)
		{
			//Reset Values and Refresh Gfx2DCanvas to its default state
			crtShakeDuration = 0;
			transformToShake.localPosition = initialPos;
			var gfxElem = transformToShake.GetComponent<Gfx2DElement>();
			if(gfxElem != null)
				gfxElem.RefreshLayout();
		}
	}
}
