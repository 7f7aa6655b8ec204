using UnityEngine;

/// <summary>
/// Text with a vertical face gradient (colorTop to colorBottom) and an edge (stroke) colour.
/// </summary>
public class Gfx2DMesh_Text : Gfx2DMesh_TextNoColor
{
	public Color colorTop = Color.white;

	public Color colorBottom = Color.white;

	public Color edgeColor = Color.black;

	public void SetColors(Color edge, Color top, Color bottom)
	{
		this.edgeColor = edge;
		this.colorTop = top;
		this.colorBottom = bottom;
		this.CreateMesh();
	}

	public override void SetColor(Color color)
	{
		this.colorTop = color;
		this.colorBottom = color;
		base.SetColor(color);
	}

	public override void SetAlpha(float alpha)
	{
		this.colorTop.a = alpha;
		this.colorBottom.a = alpha;
		base.SetAlpha(alpha);
	}

	/// <summary>
	/// Each character's top corners take colorTop and its bottom corners colorBottom.
	/// </summary>
	protected override Color VertexColor(int index, float y, float height)
	{
		int corner = index % 4;
		return (corner == 1 || corner == 2) ? this.colorTop : this.colorBottom;
	}
}
