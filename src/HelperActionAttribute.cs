using System;

/// <summary>
/// Marks a card action class that other actions build on (it has no effect of its own to author).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class HelperActionAttribute : Attribute
{
}
