/// <summary>
/// The scenario battles table (GET api/scenario_battles).
/// </summary>
public class RequestScenarioBattle : NetRequestBase
{
    public RequestScenarioBattle(RequestManager _manager) : base(_manager, "scenario_battles")
    {
    }
}
