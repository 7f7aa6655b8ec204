using UnityEngine;

/// <summary>
/// Gives every mesh under this object the alpha an animation sets here, whenever it changes.
/// </summary>
public class Gfx2DAnimate_AlphaInChildren : MonoBehaviour
{
	public float alpha = 1f;

	private float m_appliedAlpha = -1f;

	private void LateUpdate()
	{
		if (this.alpha != this.m_appliedAlpha)
		{
			this.UpdateAlpha();
		}
	}

	public void UpdateAlpha()
	{
		this.m_appliedAlpha = this.alpha;
		Util.SetGfx2DMeshAlphaRec(base.gameObject, this.alpha);
	}
}
