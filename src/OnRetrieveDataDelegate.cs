/// <summary>
/// Callback type that receives one DataTable and returns nothing.
/// </summary>
public delegate void OnRetrieveDataDelegate(DataTable dataTable);
