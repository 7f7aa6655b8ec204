/*
 * Draws an outline by emitting four shifted copies of every quad beneath the original. ModifyMesh
 * loads the mesh, then calls ApplyShadowZeroAlloc four times with the offsets (x,y), (x,-y),
 * (-x,y) and (-x,-y). Each call grows the buffers, moves its range by the offset, paints that
 * range effectColor and copies its unshifted quads to the new tail. A mesh of n vertices ends with
 * 5n: four outline layers, then the original last in the triangle list. The mesh must be made of
 * 4-vertex quads with 6 indices each.
 */
using UnityEngine;

public class Gfx2DMesh_Outline : Gfx2DMeshModifier_Base, IGfx2DMeshModifier
{
	[SerializeField]
	private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
	/// <summary>
	/// Measured in the same units as Rect2D size, since it is divided by that size before use.
	/// </summary>
	[SerializeField]
	private Vector2 m_EffectDistance = new Vector2(1f, -1f);

	public Color effectColor
	{
		get
		{
			return this.m_EffectColor;
		}
		set
		{
			this.m_EffectColor = value;
		}
	}

	public void SetAlpha(float fAplha)
	{
		m_EffectColor.a = fAplha;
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
			// Clamps each component to [-600, 600], and does not store the value when the clamped
			// result is unchanged.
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
    
	public void ModifyMesh(Gfx2DMesh m)
	{
		int vertexCount = 0;
		if (m.m_mesh.vertices != null)
		{
			vertexCount = m.m_mesh.vertices.Length;
		}
		int finalVertexCount = vertexCount * 5;
		if (finalVertexCount > 0)
		{
			SetHelpers(m);
            float rectWidth = m.Rect2D.size.x;
            float rectHeight = m.Rect2D.size.y;
			int start = 0;
			// Trace for n vertices: the first call shadows [0,n) and copies it to [n,2n). Each
			// later call takes the previous tail, so its range is [n,2n), then [2n,3n), then
			// [3n,4n).
			int end = this.mesh_verts.Length;
			// Offsets are fractions of the rect size. A distance of (1,-1) on a 200 by 50 rect
			// gives x 0.005 and y -0.02, and AlterPosition subtracts them, moving the layer left
			// and up.
			this.ApplyShadowZeroAlloc(m, this.effectColor, start, end, this.effectDistance.x / rectWidth, this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.effectColor, start, end, this.effectDistance.x / rectWidth, -this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.effectColor, start, end, -this.effectDistance.x / rectWidth, this.effectDistance.y / rectHeight);
			start = end;
			end = this.mesh_verts.Length;
			this.ApplyShadowZeroAlloc(m, this.effectColor, start, end, -this.effectDistance.x / rectWidth, -this.effectDistance.y / rectHeight);
            
            ConstructMesh(m);
		}
	}

		/// <summary>
		/// Grows every buffer by end-start vertices, plus 6 indices per 4 vertices. For quad i of
		/// the range, it writes a copy at ct + 4i and shifts the quad in place. The Color32
		/// parameter quantises effectColor to steps of 1/255.
		/// </summary>
		protected void ApplyShadowZeroAlloc(Gfx2DMesh m, Color32 color, int start, int end, float x, float y)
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
				this.DuplicateAndInverseQuad(start + i * 4, ct + i*4, color, x, y);
			}
		}

		/// <summary>
		/// Subtracts the offset, so a positive x moves the vertex left.
		/// </summary>
		private void AlterPosition(ref Vector3 vertex, float x, float y)
		{
			vertex.x -= x;
			vertex.y -= y;
		}

		/// <summary>
		/// The in-place quad at quadStart becomes the outline layer and keeps whatever triangles
		/// already point at it. The unshifted copy at endIdx gets new triangles.
		/// </summary>
		private void DuplicateAndInverseQuad(int quadStart, int endIdx, Color32 color, float x, float y)
		{
			// This is the quad number of the copy, and its six index slots start at that number
			// times 6. For example, endIdx 12 fills slots 18 to 23 with (12,14,13) and (12,15,14).
			int endTriStart = endIdx/4;
			
			this.mesh_verts[endIdx] = this.mesh_verts[quadStart];
			this.AlterPosition(ref this.mesh_verts[quadStart], x, y);

			this.mesh_verts[endIdx+1] = this.mesh_verts[quadStart+1];
			this.AlterPosition(ref this.mesh_verts[quadStart+1], x, y);

			this.mesh_verts[endIdx+2] = this.mesh_verts[quadStart+2];
			this.AlterPosition(ref this.mesh_verts[quadStart+2], x, y);

			this.mesh_verts[endIdx+3] = this.mesh_verts[quadStart+3];
			this.AlterPosition(ref this.mesh_verts[quadStart+3], x, y);

			// The count check skips any UV channel that IncreaseVertsCount did not grow, such as
			// one the mesh lacks.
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

			// The copy keeps the source colors, and only the shifted quad takes the outline color.
			this.mesh_colors[endIdx] = this.mesh_colors[quadStart];
			this.mesh_colors[endIdx+1] = this.mesh_colors[quadStart+1];
			this.mesh_colors[endIdx+2] = this.mesh_colors[quadStart+2];
			this.mesh_colors[endIdx+3] = this.mesh_colors[quadStart+3];

			this.mesh_colors[quadStart] = color;
			this.mesh_colors[quadStart+1] = color;
			this.mesh_colors[quadStart+2] = color;
			this.mesh_colors[quadStart+3] = color;
			
			this.mesh_triangles[endTriStart*6] = endIdx;
			this.mesh_triangles[endTriStart*6+1] = endIdx+2;
			this.mesh_triangles[endTriStart*6+2] = endIdx+1;
			
			this.mesh_triangles[endTriStart*6+3] = endIdx;
			this.mesh_triangles[endTriStart*6+4] = endIdx+3;
			this.mesh_triangles[endTriStart*6+5] = endIdx+2;
		}
        

        /// <summary>
        /// A null array becomes a fresh array. An array of a different length is replaced by a new
        /// one holding the first min(old,new) elements. An equal length is left as is.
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
        /// idx is the vertex count before growth. A UV list is resized only when it matches that
        /// count, so empty channels stay empty and the copy code skips them.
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
}
