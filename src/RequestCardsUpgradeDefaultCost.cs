/// <summary>
/// The default card upgrade costs table (GET api/cards_upgrade_default_cost).
/// </summary>
public class RequestCardsUpgradeDefaultCost : NetRequestBase
{
    public RequestCardsUpgradeDefaultCost(RequestManager _manager) : base(_manager, "cards_upgrade_default_cost")
    {
    }
}
