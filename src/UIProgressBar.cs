using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to value's place between minValue and maxValue, drawn by a Gfx2D bar or a UI image.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	public float minValue;

	public float maxValue = 100f;

	public float value;

	public Gfx2DProgressBarSimple bar;

	public Image fillImage;

	public float Fraction
	{
		get
		{
			return (this.maxValue == this.minValue) ? 1f : Mathf.Clamp01((this.value - this.minValue) / (this.maxValue - this.minValue));
		}
	}

	public void SetValue(float newValue)
	{
		this.value = newValue;
		if (this.bar != null)
		{
			this.bar.value = this.Fraction;
			this.bar.OnRefresh();
		}
		if (this.fillImage != null)
		{
			this.fillImage.fillAmount = this.Fraction;
		}
	}
}
