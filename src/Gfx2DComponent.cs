/*
 * Base behaviour that looks up the sibling Gfx2DRect once and reuses it.
 */
using UnityEngine;

public class Gfx2DComponent : MonoBehaviour
{
	private Gfx2DRect m_cachedRect2D;

	public Gfx2DRect Rect2D
	{
		get
		{
			if (this.m_cachedRect2D == null)
			{
				this.m_cachedRect2D = base.GetComponent<Gfx2DRect>();
			}
			return this.m_cachedRect2D;
		}
	}
}
