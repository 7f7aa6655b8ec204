/*
 * Holds one stroke colour and copies it into edgeColor when a Gfx2DMesh_Text is rebuilt; for any
 * other text mesh ModifyMesh does nothing. SetAlpha changes only the stored alpha.
 */
using UnityEngine;

/// <summary>
/// Gives the text's edge (stroke) one colour.
/// </summary>
public class Gfx2DMeshTextModifier_StrokeColor_Simple : Gfx2DMeshTextModifier_StrokeColor
{
	public Color color = Color.black;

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
		Gfx2DMesh_Text colored = textMesh as Gfx2DMesh_Text;
		if (colored != null)
		{
			colored.edgeColor = this.color;
		}
	}
}
