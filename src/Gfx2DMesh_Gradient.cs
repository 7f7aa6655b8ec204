/*
 * Tints a Gfx2DMesh along one axis. ModifyMesh finds the minimum and maximum vertex x or y and
 * maps each vertex to a 0-to-1 position minus Offset. It samples the gradient at that position and
 * blends the result into the vertex color. Mesh data moves in and out through the base class's
 * SetHelpers and ConstructMesh. SetAlpha rewrites the gradient so every key carries one alpha.
 */
using UnityEngine;

public class Gfx2DMesh_Gradient : Gfx2DMeshModifier_Base, IGfx2DMeshModifier
{
	[SerializeField]
	private Type _gradientType;
	[SerializeField]
	[Range(-1f,1f)]
	private float _offset;
	[SerializeField]
	private Blend _blendMode = Blend.Multiply;
	[SerializeField]
	private Gradient _effectGradient = new Gradient () { 
		colorKeys = new GradientColorKey [] { new GradientColorKey (Color.black, 0.0f), new GradientColorKey (Color.white, 1.0f) }
	};
	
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

	public Type GradientType {
		get {
			return _gradientType;
		}
		set {
			_gradientType = value;
		}
	}

	public float Offset {
		get {
			return _offset;
		}
		set {
			_offset = value;
		}
	}
	
	public enum Blend {
		Override,
		Add,
		Multiply
	}
	
	public enum Type
	{
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Builds a new Gradient with the same key times, setting each color key's alpha and each alpha
	/// key's value to fAplha. Callers still holding the old Gradient from EffectGradient see no
	/// change.
	/// </summary>
	public void SetAlpha( float fAplha)
	{
		#region SET ALPHA FOR GRADIENT

		GradientColorKey[] gradColorKey = null;
		if(_effectGradient.colorKeys.Length > 0)
		{
			gradColorKey = new GradientColorKey[_effectGradient.colorKeys.Length];
			for (int i = 0; i < _effectGradient.colorKeys.Length; i++)
			{
				Color _col = _effectGradient.colorKeys[i].color;
				_col.a = fAplha;
				gradColorKey[i] = new GradientColorKey(_col,_effectGradient.colorKeys[i].time);
			}
		}

		GradientAlphaKey[] _gradAlphaKey = null;
		if(_effectGradient.alphaKeys.Length > 0)
		{
			_gradAlphaKey = new GradientAlphaKey[_effectGradient.alphaKeys.Length];
			for (int j = 0; j < _effectGradient.alphaKeys.Length; j++)
			{
				_gradAlphaKey[j] = new GradientAlphaKey(fAplha,_effectGradient.alphaKeys[j].time);
			}
		}
		_effectGradient = new Gradient () { 
			colorKeys = gradColorKey,alphaKeys = _gradAlphaKey
		};

		#endregion
	}

	public void ModifyMesh(Gfx2DMesh m)
	{
		if(m.m_mesh.vertices.Length == 0)
			return;
		
		SetHelpers(m);
		int count = mesh_verts.Length;

		switch (GradientType)
		{
		case Type.Horizontal:
			{
				float min = mesh_verts [0].x;
				float max = mesh_verts [0].x;
				float x;
				for (int k = count - 1; k >= 1; --k)
				{
					x = mesh_verts [k].x;
					if (x > max)
						max = x;
					else if (x < min)
						min = x;
				}

				// Stores the reciprocal of the span. For example, with min -50, max 50 and Offset
				// 0.2, a vertex at x 0 samples (0+50)*0.01-0.2 = 0.3.
				float width = 1.0f / (max - min);
				for (int k = 0; k < count; ++k)
					mesh_colors [k] = BlendColor (mesh_colors [k], EffectGradient.Evaluate ((mesh_verts [k].x - min) * width - Offset));
			}
			break;
		case Type.Vertical:
			{
				float min = mesh_verts [0].y;
				float max = mesh_verts [0].y;
				float y;
				for (int k = count - 1; k >= 1; --k)
				{
					y = mesh_verts [k].y;
					if (y > max)
						max = y;
					else if (y < min)
						min = y;
				}

				float height = 1.0f / (max - min);
				for (int k = 0; k < count; ++k)
					mesh_colors [k] = BlendColor (mesh_colors [k], EffectGradient.Evaluate ((mesh_verts [k].y - min) * height - Offset));
			}
			break;
		}

		ConstructMesh (m);
	}

	/// <summary>
	/// Add sums the channels and can pass 1, Multiply scales per channel, and Override takes the
	/// gradient color alone.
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
