using System.Collections.Generic;
using UnityEngine;

using MelmeVio.Data;

/// <summary>
/// Defines one of the possible layouts for the generic popup: one button, two buttons or no buttons at all
/// </summary>
public class GenericPopupLayout : MonoBehaviour
{    
    /// <summary>
    /// Holds references for one layout variant; the empty Unity methods below add no behaviour.
    /// </summary>
    public GenericPopupLayoutEnum layoutType;
    public List<GenericPopupButtonWithText> buttonsList;
	public Gfx2DRect rect;

	public void OnEnable()
	{
	}

	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{

	}
}
