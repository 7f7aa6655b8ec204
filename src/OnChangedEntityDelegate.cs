/// <summary>
/// Parameterless callback type that returns nothing.
/// </summary>
public delegate void OnChangedEntityDelegate();
