/// <summary>
/// The game settings table (key/value overrides of SystemSettings) (GET api/game_settings).
/// </summary>
public class RequestGameSettings : NetRequestBase
{
    public RequestGameSettings(RequestManager _manager) : base(_manager, "game_settings")
    {
    }
}
