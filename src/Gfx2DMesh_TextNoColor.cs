using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text as one quad per visible character, in a fixed-advance font: each character is
/// fontSize * charWidth wide and each line fontSize high. Lines break at '\n' and, with wordWrap,
/// between words that pass the rect's width. The block is placed in the rect by alignment
/// (0 = left/bottom, 1 = right/top). The text modifiers on the object then edit the mesh.
/// </summary>
public class Gfx2DMesh_TextNoColor : Gfx2DMesh
{
	[SerializeField]
	protected string m_text = string.Empty;

	public float fontSize = 32f;

	public float charWidth = 0.5f;

	public bool wordWrap = true;

	public Vector2 alignment = new Vector2(0.5f, 0.5f);

	public string text
	{
		get
		{
			return this.m_text;
		}
		set
		{
			this.SetText(value);
		}
	}

	public void SetText(string newText)
	{
		this.m_text = (newText == null) ? string.Empty : newText;
		this.CreateMesh();
	}

	protected override void ApplyModifiers()
	{
		foreach (Gfx2DMeshTextModifier_Base modifier in base.GetComponents<Gfx2DMeshTextModifier_Base>())
		{
			modifier.ModifyMesh(this);
		}
	}

	public override void SetAlpha(float alpha)
	{
		foreach (Gfx2DMeshTextModifier_Base modifier in base.GetComponents<Gfx2DMeshTextModifier_Base>())
		{
			modifier.SetAlpha(alpha);
		}
		base.SetAlpha(alpha);
	}

	protected override void BuildQuads(List<Vector2> corners, List<Vector2> uvs, Vector2 rectSize)
	{
		float advance = this.fontSize * this.charWidth;
		List<string> lines = this.BreakLines(rectSize.x, advance);
		float blockHeight = lines.Count * this.fontSize;
		float top = blockHeight + (rectSize.y - blockHeight) * this.alignment.y;
		for (int i = 0; i < lines.Count; i++)
		{
			float x = (rectSize.x - lines[i].Length * advance) * this.alignment.x;
			float y = top - (i + 1) * this.fontSize;
			for (int c = 0; c < lines[i].Length; c++, x += advance)
			{
				if (char.IsWhiteSpace(lines[i][c]))
				{
					continue;
				}
				corners.Add(new Vector2(x, y));
				corners.Add(new Vector2(x, y + this.fontSize));
				corners.Add(new Vector2(x + advance, y + this.fontSize));
				corners.Add(new Vector2(x + advance, y));
				uvs.Add(new Vector2(0f, 0f));
				uvs.Add(new Vector2(0f, 1f));
				uvs.Add(new Vector2(1f, 1f));
				uvs.Add(new Vector2(1f, 0f));
			}
		}
	}

	private List<string> BreakLines(float width, float advance)
	{
		List<string> lines = new List<string>();
		foreach (string paragraph in this.m_text.Split('\n'))
		{
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = (line.Length == 0) ? word : line + " " + word;
				if (this.wordWrap && line.Length > 0 && candidate.Length * advance > width)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			lines.Add(line);
		}
		return lines;
	}
}
