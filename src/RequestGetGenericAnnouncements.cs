/// <summary>
/// The announcements (GET api/announcements).
/// </summary>
public class RequestGetGenericAnnouncements : NetRequestBase
{
    public RequestGetGenericAnnouncements(RequestManager _manager) : base(_manager, "announcements")
    {
    }
}
