using System;
using MelmeVio.User;

/// <summary>
/// The player's decks: GET lists them, POST uploads the Deck given to Init as a new deck, PUT
/// rewrites the deck of its server id; both answer with the deck's server id.
/// </summary>
public class RequestUserDecks : NetRequestBase
{
    [Serializable]
    public class Helper
    {
        public int id;
    }

    public RequestUserDecks(RequestManager _manager) : base(_manager, "user/decks")
    {
    }

    protected override string GetPath()
    {
        return method == MethodEnum.put ? apiName + "/" + ((Deck)data).server_id : apiName;
    }

    protected override string GetPayload()
    {
        return data == null ? string.Empty : UnityEngine.JsonUtility.ToJson(new InventoryDeck((Deck)data));
    }
}
