// Stands in for the native platform bindings (NativeBindings): each call is recorded, nothing native runs.
using System.Collections.Generic;

public static class NativeBindings
{
    /// <summary>The calls made, in order.</summary>
    public static readonly List<string> calls = new List<string>();

    /// <summary>Would open the device's settings screen.</summary>
    public static void OpenSettings()
    {
        calls.Add("OpenSettings");
    }
}
