using UnityEngine;

/// <summary>
/// Paints every vertex of the text in one colour.
/// </summary>
public class Gfx2DMeshTextModifier_FontColor_Simple : Gfx2DMeshTextModifier_FontColor
{
	public Color color = Color.white;

	public override void SetColor(Color newColor)
	{
		this.color = newColor;
	}

	public override void SetAlpha(float fAlpha)
	{
		this.color.a = fAlpha;
	}

	public override void ModifyMesh(Gfx2DMesh_TextNoColor textMesh)
	{
		for (int i = 0; i < textMesh.m_color.Length; i++)
		{
			textMesh.m_color[i] = this.color;
		}
		textMesh.m_mesh.colors = textMesh.m_color;
	}
}
