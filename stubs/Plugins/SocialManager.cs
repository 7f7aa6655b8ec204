// Stands in for the social sign-in (SocialManager, with Facebook behind it): nobody is signed in.
public class SocialManager
{
    static SocialManager ms_instance;

    public static SocialManager Instance
    {
        get
        {
            if (ms_instance == null) ms_instance = new SocialManager();
            return ms_instance;
        }
    }

    /// <summary>Empty while nobody is signed in.</summary>
    public string facebookId { get; private set; } = string.Empty;
    public string facebookName { get; private set; } = string.Empty;
}
