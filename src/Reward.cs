using System;
using System.Collections.Generic;

/// <summary>
/// A reward as the client shows and grants it: count of obj (a card, an ability or a
/// ProductAsset). referenceId is the server's id of it; a box is opened later by that id.
/// </summary>
[Serializable]
public class Reward
{
    public RewardType type = RewardType.NONE;
    public UnityEngine.Object obj;
    public int count;
    public int referenceId;
    public bool isBox;

    /// <summary>
    /// Only boxes get a presentation of their own (they are opened on screen); the other rewards
    /// of the list go straight to the inventory.
    /// </summary>
    public bool IsPresentable(List<Reward> rewards)
    {
        return isBox;
    }

    public bool SameAs(Reward other)
    {
        return other != null && type == other.type && obj == other.obj && referenceId == other.referenceId;
    }
}
