/// <summary>
/// Contract with two parameterless initialisation callbacks, OnInit and OnPostInit.
/// </summary>
public interface IManager {
    void OnInit();

    void OnPostInit();
}
