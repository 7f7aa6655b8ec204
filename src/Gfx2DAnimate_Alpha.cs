using UnityEngine;

/// <summary>
/// Gives this object's mesh the alpha an animation sets here, whenever it changes.
/// </summary>
[RequireComponent(typeof(Gfx2DMesh))]
public class Gfx2DAnimate_Alpha : MonoBehaviour
{
	public float alpha = 1f;

	private float m_appliedAlpha = -1f;

	private void LateUpdate()
	{
		if (this.alpha != this.m_appliedAlpha)
		{
			this.m_appliedAlpha = this.alpha;
			base.GetComponent<Gfx2DMesh>().SetAlpha(this.alpha);
		}
	}
}
