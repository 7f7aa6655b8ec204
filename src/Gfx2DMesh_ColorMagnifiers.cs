using UnityEngine;

/// <summary>
/// Sets magnifierValues on every sprite mesh under this object, or puts them back to 0.
/// </summary>
public class Gfx2DMesh_ColorMagnifiers : MonoBehaviour
{
	public Vector3 magnifierValues = new Vector3(0f, 1f, 0f);

	public void SetColorMagnifiers()
	{
		this.Apply(this.magnifierValues);
	}

	public void ResetColorMagnifiers()
	{
		this.Apply(Vector3.zero);
	}

	private void Apply(Vector3 values)
	{
		foreach (Gfx2DMesh_Sprite sprite in base.GetComponentsInChildren<Gfx2DMesh_Sprite>(true))
		{
			sprite.SetColorMagnifierValues(values.x, values.y, values.z);
		}
	}
}
