using UnityEngine;

/// <summary>
/// A bar, xpBar, whose length along its axis is currentXp (0 to 1) of this rect's; its left or
/// bottom edge stays where it is.
/// </summary>
[RequireComponent(typeof(Gfx2DRect))]
public class XpBar : Gfx2DComponent
{
	public Gfx2DRect xpBar;

	public bool vertical;

	[SerializeField]
	private float m_currentXp;

	public float currentXp
	{
		get
		{
			return this.m_currentXp;
		}
		set
		{
			this.m_currentXp = Mathf.Clamp01(value);
			Vector2 min = this.xpBar.pivotedPosition;
			Vector2 full = base.Rect2D.size;
			Vector2 size = this.xpBar.size;
			if (this.vertical)
			{
				size.y = full.y * this.m_currentXp;
			}
			else
			{
				size.x = full.x * this.m_currentXp;
			}
			this.xpBar.size = size;
			this.xpBar.position = min + Vector2.Scale(this.xpBar.pivot, size);
			this.xpBar.RefreshLayout();
		}
	}
}
