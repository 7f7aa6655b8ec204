/*
 * Marker attribute with no data for fields or properties; it is not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
public class ShortDescToggleAttribute : Attribute
{
	public ShortDescToggleAttribute()
	{
	}
}
