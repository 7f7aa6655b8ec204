/// <summary>
/// Callback taking the attribute, the change amount, its previous value and the kind of
/// modification.
/// </summary>
public delegate void OnAttributeChangedDelegate(AttributeInstance attrib, int delta, int oldValue, ModificationType modType);
