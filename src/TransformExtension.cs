/*
 * Destroys every child of a transform and returns the transform for chaining.
 */
using System.Linq;
using UnityEngine;

public static class TransformExtension
{
	public static Transform Clear(this Transform transform)
	{
		// Snapshot the children first, because the transform has none left after DetachChildren.
		var children = transform.Cast<Transform>().ToList();
		transform.DetachChildren();
		foreach (var child in children)
		{
			// DestroyImmediate is used outside play mode, where Destroy is not allowed.
			if(Application.isPlaying)
				GameObject.Destroy(child.gameObject);
			else
				GameObject.DestroyImmediate(child.gameObject);
		}
		return transform;
	}
}
