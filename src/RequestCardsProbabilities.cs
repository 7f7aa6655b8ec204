/// <summary>
/// The card probabilities table (GET api/cards_probabilities).
/// </summary>
public class RequestCardsProbabilities : NetRequestBase
{
    public RequestCardsProbabilities(RequestManager _manager) : base(_manager, "cards_probabilities")
    {
    }
}
