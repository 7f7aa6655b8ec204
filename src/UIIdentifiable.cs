/// <summary>
/// Contract for UI items that return a string identifier.
/// </summary>
public interface UIIdentifiable
{
    string GetID();
}
