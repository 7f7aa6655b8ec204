using System;
using UnityEngine;

/// <summary>
/// Example how to handle adding a Attribute - used where    [ReadOnly] string SomeText;
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute { }
