/*
 * Builds the same four-layer outline as Gfx2DMesh_Outline, but colors each outline vertex from a
 * gradient sampled by its horizontal position. ModifyMesh first stores the leftmost x and the
 * reciprocal width of the unmodified mesh in fields that DuplicateAndInverseQuad reads. Those
 * fields must therefore be set before any ApplyShadowZeroAlloc call. Each call grows the buffers,
 * shifts its range by one diagonal offset and recolors it, then copies the unshifted quads to the
 * tail, so the original ends last in the triangle list.
 */
using UnityEngine;

public class Gfx2DMesh_OutlineGradient : Gfx2DMeshModifier_Base, IGfx2DMeshModifier
{
	[SerializeField]
	private Blend _blendMode = Blend.Multiply;
	[SerializeField]
	private Gradient _effectGradient = new Gradient () { 
		colorKeys = new GradientColorKey [] { new GradientColorKey (Color.black, 0.0f), new GradientColorKey (Color.white, 1.0f) }
	};

	/// <summary>
	/// These hold the x extent of the mesh before the outline is added. mesh_width holds
	/// 1/(right-left), not the width itself.
	/// </summary>
	float mesh_left,mesh_right,mesh_width;


	[SerializeField]
	private Vector2 m_EffectDistance = new Vector2(1f, -1f);
	
	public Blend BlendMode {
		get {
			return _blendMode;
		}
		set {
			_blendMode = value;
		}
	}
	
	public Gradient EffectGradient {
		get {
			return _effectGradient;
		}
		set {
			_effectGradient = value;
		}
	}

	private const float kMaxEffectDistance = 600f;

	public Vector2 effectDistance
	{
		get
		{
			return this.m_EffectDistance;
		}
		set
		{
			// Clamps each component to [-600, 600], and skips the store when the clamped value
			// already matches.
			if (value.x > 600f)
			{
				value.x = 600f;
			}
			if (value.x < -600f)
			{
				value.x = -600f;
			}
			if (value.y > 600f)
			{
				value.y = 600f;
			}
			if (value.y < -600f)
			{
				value.y = -600f;
			}
			if (this.m_EffectDistance == value)
			{
				return;
			}
			this.m_EffectDistance = value;
		}
	}
	
	public enum Blend {
		Override,
		Add,
		Multiply
	}

	/// <summary>
	/// Replaces the gradient with a new one that keeps the key times but sets every color-key alpha
	/// and every alpha-key value to fAlpha.
	/// </summary>
	public void SetAlpha( float fAlpha)
	{
		GradientColorKey[] gradColorKey = null;
		if(_effectGradient.colorKeys.Length > 0)
		{
			gradColorKey = new GradientColorKey[_effectGradient.colorKeys.Length];
			for (int i = 0; i < _effectGradient.colorKeys.Length; i++)
			{
				Color col = _effectGradient.colorKeys[i].color;
				col.a = fAlpha;
				gradColorKey[i] = new GradientColorKey(col, _effectGradient.colorKeys[i].time);
			}
		}

		GradientAlphaKey[] gradAlphaKey = null;
		if(_effectGradient.alphaKeys.Length > 0)
		{
			gradAlphaKey = new GradientAlphaKey[_effectGradient.alphaKeys.Length];
			for (int j = 0; j < _effectGradient.alphaKeys.Length; j++)
			{
				gradAlphaKey[j] = new GradientAlphaKey(fAlpha, _effectGradient.alphaKeys[j].time);
			}
		}
		_effectGradient = new Gradient () { 
			colorKeys = gradColorKey,alphaKeys = gradAlphaKey
		};
	}


	public void ModifyMesh(Gfx2DMesh m)
	{

		#region APPLY OUTLINE
		
		int vertexCount = 0;
		if (m.m_mesh.vertices != null)
		{
			vertexCount = m.m_mesh.vertices.Length;
		}
		// This count is only tested for being above zero, so an empty mesh skips the outline.
		int finalVertexCount = vertexCount * 5;
		if (finalVertexCount > 0)
		{
			SetHelpers(m);
			int count = mesh_verts.Length;
			
			mesh_left = mesh_verts [0].x;
			mesh_right = mesh_verts [0].x;
			float x ;
			for (int k = count - 1; k >= 1; --k)
			{
				x = mesh_verts [k].x;
				if (x > mesh_right)
					mesh_right = x;
				else if (x < mesh_left)
					mesh_left = x;
			}
			
			// For example, vertices spanning x -40 to 60 give mesh_left -40 and mesh_width 0.01.
			mesh_width = 1.0f / (mesh_right - mesh_left);


            float rectWidth = m.Rect2D.size.x;
            float rectHeight = m.Rect2D.size.y;
			int start = 0;
			int end = this.mesh_verts.Length;

			// Offsets are fractions of the Rect2D size. A distance of (2,-2) on a 100 by 40 rect
			// gives 0.02 and -0.05, and the four calls use (x,y), (x,-y), (-x,y) and (-x,-y).
			this.ApplyShadowZeroAlloc(m, this.EffectGradient, start, end, this.effectDistance.x / rectWidth, this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.EffectGradient, start, end, this.effectDistance.x / rectWidth, -this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.EffectGradient, start, end, -this.effectDistance.x / rectWidth, this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.EffectGradient, start, end, -this.effectDistance.x / rectWidth, -this.effectDistance.y / rectHeight);
			
			ConstructMesh(m);
		}
		
		#endregion
		

		// Runs whether or not the outline was added. It reloads the helpers from the mesh and
		// writes the same data straight back.
		SetHelpers(m);
		ConstructMesh(m);
	}
	
	/// <summary>
	/// For n = end - start, grows the buffers to ct + n vertices and (ct + n)/4*6 indices. It then
	/// pairs quad i of the range with tail slot ct + 4i.
	/// </summary>
	protected void ApplyShadowZeroAlloc(Gfx2DMesh m, Gradient grd, int start, int end, float x, float y)
	{
		int ct = this.mesh_verts.Length;
		int newct = ct + end - start;
		if (ct < newct)
		{
			this.IncreaseVertsCount(newct, newct / 4 * 6);
		}			
		int max = (end - start) / 4;
		for (int i = 0; i < max; ++i )
		{
			this.DuplicateAndInverseQuad(start + i * 4, ct + i*4, grd, x, y);
		}
	}
	
	/// <summary>
	/// Subtracts the offset, so positive offsets move the vertex left and down.
	/// </summary>
	private void AlterPosition(ref Vector3 vertex, float x, float y)
	{
		vertex.x -= x;
		vertex.y -= y;
	}
	
	private void DuplicateAndInverseQuad(int quadStart, int endIdx, Gradient	grd, float x, float y)
	{
		// This is the copy's quad number. For example, endIdx 8 fills index slots 12 to 17 with
		// (8,10,9) and (8,11,10).
		int endTriStart = endIdx/4;
		
		this.mesh_verts[endIdx] = this.mesh_verts[quadStart];
		this.AlterPosition(ref this.mesh_verts[quadStart], x, y);
		
		this.mesh_verts[endIdx+1] = this.mesh_verts[quadStart+1];
		this.AlterPosition(ref this.mesh_verts[quadStart+1], x, y);
		
		this.mesh_verts[endIdx+2] = this.mesh_verts[quadStart+2];
		this.AlterPosition(ref this.mesh_verts[quadStart+2], x, y);
		
		this.mesh_verts[endIdx+3] = this.mesh_verts[quadStart+3];
		this.AlterPosition(ref this.mesh_verts[quadStart+3], x, y);
		
		// Channels not grown to the new length fail this count check and are left untouched.
		if (this.mesh_uv1 != null && this.mesh_uv1.Count > endIdx + 3)
		{
			this.mesh_uv1[endIdx] = this.mesh_uv1[quadStart];
			this.mesh_uv1[endIdx+1] = this.mesh_uv1[quadStart+1];
			this.mesh_uv1[endIdx+2] = this.mesh_uv1[quadStart+2];
			this.mesh_uv1[endIdx+3] = this.mesh_uv1[quadStart+3];
		}
		
		if (this.mesh_uv2 != null && this.mesh_uv2.Count > endIdx + 3)
		{
			this.mesh_uv2[endIdx] = this.mesh_uv2[quadStart];
			this.mesh_uv2[endIdx+1] = this.mesh_uv2[quadStart+1];
			this.mesh_uv2[endIdx+2] = this.mesh_uv2[quadStart+2];
			this.mesh_uv2[endIdx+3] = this.mesh_uv2[quadStart+3];
		}
		
		if (this.mesh_uv3 != null && this.mesh_uv3.Count > endIdx + 3)
		{
			this.mesh_uv3[endIdx] = this.mesh_uv3[quadStart];
			this.mesh_uv3[endIdx+1] = this.mesh_uv3[quadStart+1];
			this.mesh_uv3[endIdx+2] = this.mesh_uv3[quadStart+2];
			this.mesh_uv3[endIdx+3] = this.mesh_uv3[quadStart+3];
		}
		
		if (this.mesh_uv4 != null && this.mesh_uv4.Count > endIdx + 3)
		{
			this.mesh_uv4[endIdx] = this.mesh_uv4[quadStart];
			this.mesh_uv4[endIdx+1] = this.mesh_uv4[quadStart+1];
			this.mesh_uv4[endIdx+2] = this.mesh_uv4[quadStart+2];
			this.mesh_uv4[endIdx+3] = this.mesh_uv4[quadStart+3];
		}
		
		this.mesh_colors[endIdx] = this.mesh_colors[quadStart];
		this.mesh_colors[endIdx+1] = this.mesh_colors[quadStart+1];
		this.mesh_colors[endIdx+2] = this.mesh_colors[quadStart+2];
		this.mesh_colors[endIdx+3] = this.mesh_colors[quadStart+3];
		
		// Sampled after the shift, so outline vertices can fall outside the stored extent. With
		// left -40, width 0.01 and x offset 0.02, the leftmost vertex samples (-40.02+40)*0.01 =
		// -0.0002. Blending into white makes Multiply and Override both give the gradient color,
		// while Add raises each channel by 1.
		this.mesh_colors[quadStart] = BlendColor(Color.white, grd.Evaluate((mesh_verts[quadStart].x - mesh_left) * mesh_width));
		this.mesh_colors[quadStart+1] = BlendColor(Color.white, grd.Evaluate((mesh_verts[quadStart+1].x - mesh_left) * mesh_width));
		this.mesh_colors[quadStart+2] = BlendColor(Color.white, grd.Evaluate((mesh_verts[quadStart+2].x - mesh_left) * mesh_width));
		this.mesh_colors[quadStart+3] = BlendColor(Color.white, grd.Evaluate((mesh_verts[quadStart+3].x - mesh_left) * mesh_width));
		
		this.mesh_triangles[endTriStart*6] = endIdx;
		this.mesh_triangles[endTriStart*6+1] = endIdx+2;
		this.mesh_triangles[endTriStart*6+2] = endIdx+1;
		
		this.mesh_triangles[endTriStart*6+3] = endIdx;
		this.mesh_triangles[endTriStart*6+4] = endIdx+3;
		this.mesh_triangles[endTriStart*6+5] = endIdx+2;
	}
	
	/// <summary>
	/// A null array becomes a new array. An array of a different length is replaced by a new one
	/// holding the first min(old,new) elements.
	/// </summary>
	private void IncresArraySize<T>(ref T[] array, int newSize) 
	{
		if (array == null)
		{
			array = new T[newSize];
		}
		else if (array.Length != newSize) 
		{
			var oldArray = array;
			array = new T [newSize]; 
			for(int i=0; i<newSize && i<oldArray.Length;++i)
				array[i] = oldArray[i];
		}
	}
	
	/// <summary>
	/// Pads with zero vectors or trims the tail until Count equals newSize. The Vector2 overload
	/// below does the same.
	/// </summary>
	private void IncresArraySize(System.Collections.Generic.List<Vector4> array, int newSize) 
	{
		if (array == null)
		{
			array = new System.Collections.Generic.List<Vector4>();
		}
		if(array.Count < newSize)
		{
			for(int i=array.Count;i<newSize;++i)
			{
				array.Add(new Vector4());
			}
		}
		else if(array.Count > newSize)
		{
			array.RemoveRange(newSize, array.Count - newSize);
		}
	}
	private void IncresArraySize(System.Collections.Generic.List<Vector2> array, int newSize) 
	{
		if (array == null)
		{
			array = new System.Collections.Generic.List<Vector2>();
		}
		if(array.Count < newSize)
		{
			for(int i=array.Count;i<newSize;++i)
			{
				array.Add(new Vector2());
			}
		}
		else if(array.Count > newSize)
		{
			array.RemoveRange(newSize, array.Count - newSize);
		}
	}
	
	/// <summary>
	/// Only UV lists whose count equals the old vertex count are grown, so absent channels stay
	/// empty.
	/// </summary>
	public void IncreaseVertsCount(int nVtx, int nIdx)
	{
		int idx = mesh_verts.Length;
		IncresArraySize(ref mesh_verts, nVtx);
		if (mesh_uv1 != null && mesh_uv1.Count == idx)
		{
			IncresArraySize(mesh_uv1, nVtx);
		}
		if (mesh_uv2 != null && mesh_uv2.Count == idx)
		{
			IncresArraySize(mesh_uv2, nVtx);
		}
		if (mesh_uv3 != null && mesh_uv3.Count == idx)
		{
			IncresArraySize(mesh_uv3, nVtx);
		}
		if (mesh_uv4 != null && mesh_uv4.Count == idx)
		{
			IncresArraySize(mesh_uv4, nVtx);
		}
		IncresArraySize(ref mesh_colors, nVtx);
		IncresArraySize(ref mesh_triangles, nIdx);
	}

	/// <summary>
	/// The only caller in this class passes white as colorA, so Multiply returns the gradient color
	/// unchanged.
	/// </summary>
	Color BlendColor(Color colorA, Color colorB) {
		switch (BlendMode) {
		case Blend.Add:
			return colorA + colorB;
		case Blend.Multiply:
			return colorA * colorB;
		default:
			return colorB;
		}
	}
}
