namespace MelmeVio.User
{
    /// <summary>
    /// The player's starter pack offer (User.GetStarterPackManager); its state lives in
    /// LocalSettings (ShowStarterPackIcon, ShowStarterPackDetails).
    /// </summary>
    public class StarterPack
    {
    }
}
