/// <summary>
/// The features table (GET api/features).
/// </summary>
public class RequestStaticFeatures : NetRequestBase
{
    public RequestStaticFeatures(RequestManager _manager) : base(_manager, "features")
    {
    }
}
