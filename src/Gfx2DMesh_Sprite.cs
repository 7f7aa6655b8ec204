using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One quad showing a sprite. It fills the rect, or with keepAspectRatio keeps the sprite's shape
/// inside it, the spare room placed by anchor (0 = left/bottom, 1 = right/top).
/// </summary>
public class Gfx2DMesh_Sprite : Gfx2DMesh
{
	[SerializeField]
	private Sprite m_sprite;

	public bool keepAspectRatio;

	public Vector2 anchor = new Vector2(0.5f, 0.5f);

	public bool flipHorizontal;

	/// <summary>
	/// Shader colour magnifiers (r, g, b), 0 leaving the colours as they are.
	/// </summary>
	public Vector3 colorMagnifiers;

	public Sprite GetSprite()
	{
		return this.m_sprite;
	}

	public void SetSprite(Sprite sprite)
	{
		this.m_sprite = sprite;
		this.CreateMesh();
	}

	public void SetColorMagnifierValues(float r, float g, float b)
	{
		this.colorMagnifiers = new Vector3(r, g, b);
	}

	public override Vector2 GetNativeSize()
	{
		return (this.m_sprite == null) ? base.GetNativeSize() : this.m_sprite.rect.size;
	}

	protected override void BuildQuads(List<Vector2> corners, List<Vector2> uvs, Vector2 rectSize)
	{
		Vector2 size = rectSize;
		if (this.keepAspectRatio && this.m_sprite != null)
		{
			float ratio = base.GetAspectRatio();
			size = (rectSize.x / rectSize.y > ratio) ? new Vector2(rectSize.y * ratio, rectSize.y) : new Vector2(rectSize.x, rectSize.x / ratio);
		}
		Vector2 min = Vector2.Scale(rectSize - size, this.anchor);
		corners.Add(min);
		corners.Add(new Vector2(min.x, min.y + size.y));
		corners.Add(min + size);
		corners.Add(new Vector2(min.x + size.x, min.y));
		float u0 = this.flipHorizontal ? 1f : 0f;
		float u1 = 1f - u0;
		uvs.Add(new Vector2(u0, 0f));
		uvs.Add(new Vector2(u0, 1f));
		uvs.Add(new Vector2(u1, 1f));
		uvs.Add(new Vector2(u1, 0f));
	}
}
