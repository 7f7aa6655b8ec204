/*
 * Declares an empty marker attribute deriving from PropertyAttribute. Two sample classes tag
 * fields with it: floats, ints, enums, an asset reference and lists, including a list of the other
 * tagged class.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverridableAttribute : UnityEngine.PropertyAttribute
{
	public OverridableAttribute()
	{
	}
}

class TestClass1
{
	[Overridable]
	public float fValue1 = 1.2f;

	[Overridable]
	public int iValue2 = 3;

	[Overridable]
	public TestEnum eValue3;

	[Overridable]
	public ProductAsset product;

	[Overridable]
	public List<ProductAsset> intList = new List<ProductAsset>();
}

class TestClass2
{
	[Overridable]
	public float fValue4 = 2.3f;

	[Overridable]
	public int iValue5 = 4;

	[Overridable]
	public TestEnum eValue6 = TestEnum.val2;

	[Overridable]
	public List<TestClass1> oList = new List<TestClass1>();
}
