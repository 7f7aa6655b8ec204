using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the 2D meshes. The geometry is a list of quads in the rect's local units (the rect spans
/// -pivot to 1-pivot on each axis). CreateMesh builds it, colours it, then runs the mesh modifiers
/// on the same object, which edit m_mesh and the arrays.
/// </summary>
[RequireComponent(typeof(Gfx2DRect), typeof(MeshRenderer))]
public abstract class Gfx2DMesh : Gfx2DComponent
{
	[HideInInspector]
	public Mesh m_mesh;
	[HideInInspector]
	public Vector3[] m_positions;
	[HideInInspector]
	public Color[] m_color;
	[HideInInspector]
	public int[] m_idx;

	public Material material;

	[SerializeField]
	protected Color m_baseColor = Color.white;

	/// <summary>
	/// Adds the quads, four corners each, in canvas units from the rect's bottom-left corner.
	/// </summary>
	protected abstract void BuildQuads(List<Vector2> corners, List<Vector2> uvs, Vector2 rectSize);

	public virtual Vector2 GetNativeSize()
	{
		return base.Rect2D.size;
	}

	public float GetAspectRatio()
	{
		Vector2 native = this.GetNativeSize();
		return native.x / native.y;
	}

	public void OnRefresh()
	{
		this.CreateMesh();
	}

	public virtual void CreateMesh()
	{
		Vector2 rectSize = base.Rect2D.size;
		Vector2 pivot = base.Rect2D.pivot;
		List<Vector2> corners = new List<Vector2>();
		List<Vector2> uvs = new List<Vector2>();
		this.BuildQuads(corners, uvs, rectSize);
		int count = corners.Count;
		this.m_positions = new Vector3[count];
		this.m_color = new Color[count];
		this.m_idx = new int[count / 4 * 6];
		for (int i = 0; i < count; i++)
		{
			float x = (rectSize.x == 0f) ? 0f : corners[i].x / rectSize.x;
			float y = (rectSize.y == 0f) ? 0f : corners[i].y / rectSize.y;
			this.m_positions[i] = new Vector3(x - pivot.x, y - pivot.y, 0f);
			this.m_color[i] = this.VertexColor(i, corners[i].y, rectSize.y);
		}
		for (int q = 0; q < count / 4; q++)
		{
			int v = q * 4;
			int[] quad = new int[] { v, v + 1, v + 2, v, v + 2, v + 3 };
			quad.CopyTo(this.m_idx, q * 6);
		}
		if (this.m_mesh == null)
		{
			this.m_mesh = new Mesh();
		}
		this.m_mesh.Clear();
		this.m_mesh.vertices = this.m_positions;
		this.m_mesh.colors = this.m_color;
		this.m_mesh.triangles = this.m_idx;
		this.m_mesh.uv = uvs.ToArray();
		this.ApplyModifiers();
		foreach (IGfx2DMeshModifier modifier in base.GetComponents<IGfx2DMeshModifier>())
		{
			modifier.ModifyMesh(this);
		}
	}

	/// <summary>
	/// Text modifiers and the like, run before the generic mesh modifiers.
	/// </summary>
	protected virtual void ApplyModifiers()
	{
	}

	protected virtual Color VertexColor(int index, float y, float height)
	{
		return this.m_baseColor;
	}

	public virtual void SetColor(Color color)
	{
		this.m_baseColor = color;
		this.CreateMesh();
	}

	public virtual void SetAlpha(float alpha)
	{
		this.m_baseColor.a = alpha;
		foreach (IGfx2DMeshModifier modifier in base.GetComponents<IGfx2DMeshModifier>())
		{
			modifier.SetAlpha(alpha);
		}
		this.CreateMesh();
	}

	public void SetMaterial(Material mat)
	{
		this.material = mat;
	}

	/// <summary>
	/// Bounds of the vertices in the rect's local units (1 = the rect's size); empty before the
	/// first CreateMesh.
	/// </summary>
	public Bounds GetMeshBounds()
	{
		if (this.m_positions == null || this.m_positions.Length == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Vector3 min = this.m_positions[0];
		Vector3 max = this.m_positions[0];
		foreach (Vector3 p in this.m_positions)
		{
			min = Vector3.Min(min, p);
			max = Vector3.Max(max, p);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
