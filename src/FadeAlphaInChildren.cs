using UnityEngine;

/// <summary>
/// Fades the meshes under an object; ResetAlpha makes them fully visible again.
/// </summary>
public class FadeAlphaInChildren : MonoBehaviour
{
	public void ResetAlpha()
	{
		Util.SetGfx2DMeshAlphaRec(gameObject, 1.0f);
	}
}
