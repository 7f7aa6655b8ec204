/*
 * Serializable subclass name that resolves to the shared registry instance for that name;
 * unmatched names give null.
 */
using System;

[Serializable]
public class SubclassProperty<T> where T : class
{
	public string m_value = "invalid";

	public string Value
	{
		get{ return m_value; }
		set{ m_value = value; }
	}

	public T GetObject()
	{
		return SubclassUtility<T>.GetObjectInstance(m_value); 
	}
}
