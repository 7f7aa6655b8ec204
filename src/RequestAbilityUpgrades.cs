/// <summary>
/// The ability upgrades table (GET api/ability_upgrades).
/// </summary>
public class RequestAbilityUpgrades : NetRequestBase
{
    public RequestAbilityUpgrades(RequestManager _manager) : base(_manager, "ability_upgrades")
    {
    }
}
