using UnityEngine;

/// <summary>
/// Sits on an open window's object and holds the context it was opened with.
/// </summary>
public class Gfx2DWindowContextHolder : MonoBehaviour
{
	public Gfx2DWindowContext context;
}
