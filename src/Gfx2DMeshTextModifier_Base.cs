/*
 * Base for components that act on a Gfx2DMesh_TextNoColor, which Awake looks up on the same
 * object. ModifyMesh, SetAlpha and SetColor do nothing unless a subclass overrides them.
 * GetMeshExtent gives subclasses the smallest and largest vertex coordinate along one axis.
 */
using UnityEngine;

public abstract class Gfx2DMeshTextModifier_Base : MonoBehaviour
{
	public enum Type
	{
		Horizontal,
		Vertical
	}

	protected Gfx2DMesh_TextNoColor textMesh;

	void Awake() {
			textMesh = GetComponent<Gfx2DMesh_TextNoColor>();
	}

	virtual public void ModifyMesh(Gfx2DMesh_TextNoColor textMesh) { }

	virtual public void SetAlpha( float fAlpha){}
	virtual public void SetColor(Color color){}

	/// <summary>
	/// Reads the mesh cached in Awake, not the ModifyMesh argument that shares its name. Both
	/// outputs start at 0 so they are assigned on every path. verts[0] seeds min and max, so one
	/// value can never beat both and the else-if misses nothing.
	/// </summary>
	protected void GetMeshExtent(Type type, out float limit1, out float limit2)
	{
		limit1 = 0;
		limit2 = 0;

		Vector3[] verts = textMesh.m_mesh.vertices;
		int count = verts.Length;
		switch (type)
		{
				case Type.Horizontal:
				{
						float min = verts [0].x;
						float max = verts [0].x;
						float x;
						for (int k = count - 1; k >= 1; --k)
						{
								x = verts [k].x;
								if (x > max)
										max = x;
								else if (x < min)
										min = x;
						}
						limit1 = min;
						limit2 = max;
				}
				break;
				case Type.Vertical:
				{
						float min = verts [0].y;
						float max = verts [0].y;
						float y;
						for (int k = count - 1; k >= 1; --k)
						{
								y = verts [k].y;
								if (y > max)
										max = y;
								else if (y < min)
										min = y;
						}
						limit1 = min;
						limit2 = max;
				}
				break;
		}
	}
}
