using UnityEngine;

/// <summary>
/// A line of text in the 3D scene, such as the debug read-out.
/// </summary>
public class Text3D : MonoBehaviour
{
	public string text = string.Empty;

	public void SetText(string newText)
	{
		this.text = newText;
	}
}
