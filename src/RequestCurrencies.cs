/// <summary>
/// The currencies table (GET api/currencies).
/// </summary>
public class RequestCurrencies : NetRequestBase
{
    public RequestCurrencies(RequestManager _manager) : base(_manager, "currencies")
    {
    }
}
