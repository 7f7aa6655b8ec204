using System;
using MelmeVio.Data;

/// <summary>
/// A daily deal of the player: its reward, its cost (type Unknown when free), the client id of
/// its ProductAsset and whether it was claimed.
/// </summary>
[Serializable]
public class Deal
{
    public int dealId;
    public string name;
    public string clientId;
    public bool claimed;
    public ServerReward reward = new ServerReward();
    public ServerReward costs = new ServerReward();
}
