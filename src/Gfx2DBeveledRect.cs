using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rect with its corners cut at 45 degrees, bevel canvas units from each corner: a cross of three
/// strips plus a triangle (a quad with a repeated corner) at each corner.
/// </summary>
public class Gfx2DBeveledRect : Gfx2DMesh
{
	public float bevel = 10f;

	protected override void BuildQuads(List<Vector2> corners, List<Vector2> uvs, Vector2 rectSize)
	{
		float w = rectSize.x;
		float h = rectSize.y;
		float b = Mathf.Min(this.bevel, Mathf.Min(w, h) * 0.5f);
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(b, 0f), new Vector2(b, h), new Vector2(w - b, h), new Vector2(w - b, 0f));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(0f, b), new Vector2(0f, h - b), new Vector2(b, h - b), new Vector2(b, b));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(w - b, b), new Vector2(w - b, h - b), new Vector2(w, h - b), new Vector2(w, b));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(0f, b), new Vector2(b, b), new Vector2(b, b), new Vector2(b, 0f));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(0f, h - b), new Vector2(b, h), new Vector2(b, h), new Vector2(b, h - b));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(w - b, h - b), new Vector2(w - b, h), new Vector2(w - b, h), new Vector2(w, h - b));
		Gfx2DBeveledRect.AddQuad(corners, new Vector2(w - b, 0f), new Vector2(w - b, b), new Vector2(w - b, b), new Vector2(w, b));
		foreach (Vector2 corner in corners)
		{
			uvs.Add(new Vector2((w == 0f) ? 0f : corner.x / w, (h == 0f) ? 0f : corner.y / h));
		}
	}

	private static void AddQuad(List<Vector2> corners, Vector2 a, Vector2 b, Vector2 c, Vector2 d)
	{
		corners.Add(a);
		corners.Add(b);
		corners.Add(c);
		corners.Add(d);
	}
}
