/// <summary>
/// Callback type that receives one string value and returns nothing.
/// </summary>
public delegate void OnEndInputField(string sValue);
