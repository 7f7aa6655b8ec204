/// <summary>
/// The scenarios table (GET api/scenarios).
/// </summary>
public class RequestScenario : NetRequestBase
{
    public RequestScenario(RequestManager _manager) : base(_manager, "scenarios")
    {
    }
}
