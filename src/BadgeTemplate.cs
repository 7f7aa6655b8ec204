using UnityEngine;

/// <summary>
/// The badge prefab's root: a small mark with a text.
/// </summary>
public class BadgeTemplate : MonoBehaviour
{
	public Gfx2DMesh_Text badgeText;
}
