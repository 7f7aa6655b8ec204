/*
 * Splits a bar between a completed and a remaining part by setting their horizontal flex factors,
 * then refreshes the parent's layout.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

[ExecuteInEditMode]
public class Gfx2DProgressBarSimple : MonoBehaviour
{
	public Gfx2DRect completedPart;
	public Gfx2DRect remainingPart;
	[Range(0f, 1f)] public float value = 0.5f;
	
	private float valueOld = -1f;

	void Update ()
	{
		if(value!= valueOld)
		{
			OnRefresh();
		}
	}

	public void OnRefresh()
	{
		value = Mathf.Max(0f, Mathf.Min(1f, value));
		
		// The two factors always sum to 1: a value of 0.3 gives 0.3 and 0.7.
		completedPart.flexFactor.x = value;
		remainingPart.flexFactor.x = (1f-value);

		transform.parent.GetComponent<Gfx2DRect>().RefreshLayout();
	}
}
