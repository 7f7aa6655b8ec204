/*
 * Shared scratch buffers for mesh modifiers. SetHelpers loads a Gfx2DMesh's vertices, colors,
 * triangles and up to four UV channels into these fields. A subclass then edits or grows them, and
 * ConstructMesh writes them back to both the Unity mesh and the Gfx2DMesh's own members. Calls
 * must come in that order, since ConstructMesh writes whatever the fields hold at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Gfx2DMeshModifier_Base : MonoBehaviour
{
    protected Vector3[] mesh_verts;
    protected Color[] mesh_colors;
    /// <summary>
    /// The UV lists are reused across calls, and SetHelpers clears them first, so a channel the
    /// mesh lacks stays as an empty list.
    /// </summary>
    protected List<Vector2> mesh_uv1 = new List<Vector2>();
    protected List<Vector4> mesh_uv2 = new List<Vector4>();
    protected List<Vector4> mesh_uv3 = new List<Vector4>();
    protected List<Vector4> mesh_uv4 = new List<Vector4>();
    protected int[] mesh_triangles;
    
    protected void SetHelpers(Gfx2DMesh m)
    {
        mesh_verts = m.m_mesh.vertices;
        mesh_colors = m.m_mesh.colors;
        mesh_triangles = m.m_mesh.triangles;
        
        mesh_uv1.Clear();
        mesh_uv2.Clear();
        mesh_uv3.Clear();
        mesh_uv4.Clear();
        if(m.m_mesh.uv != null)
            m.m_mesh.GetUVs(0, mesh_uv1);
        if(m.m_mesh.uv2 != null)
            m.m_mesh.GetUVs(1, mesh_uv2);
        if(m.m_mesh.uv3 != null)
            m.m_mesh.GetUVs(2, mesh_uv3);
        if(m.m_mesh.uv4 != null)
            m.m_mesh.GetUVs(3, mesh_uv4);
    }
    
    protected void ConstructMesh(Gfx2DMesh m)
    {
        // Clearing first keeps the old triangle list from pointing past the end of a shorter
        // vertex array while the new arrays are assigned.
        m.m_mesh.Clear();
        m.m_mesh.vertices = mesh_verts;
        m.m_mesh.colors = mesh_colors;            
        m.m_mesh.triangles = mesh_triangles;

        m.m_positions = mesh_verts;
        m.m_color = mesh_colors;
        m.m_idx = mesh_triangles;
        
        if(m.m_mesh.uv != null)
            m.m_mesh.SetUVs(0, mesh_uv1);
        if(m.m_mesh.uv2 != null)
            m.m_mesh.SetUVs(1, mesh_uv2);
        if(m.m_mesh.uv3 != null)
            m.m_mesh.SetUVs(2, mesh_uv3);
        if(m.m_mesh.uv4 != null)
            m.m_mesh.SetUVs(3, mesh_uv4);
    }
}
