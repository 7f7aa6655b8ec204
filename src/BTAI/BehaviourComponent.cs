using UnityEngine;
using BTAI;

/// <summary>
/// Runs a behaviour tree (root) for the object it sits on.
/// </summary>
public class BehaviourComponent : MonoBehaviour
{
    public BehaviourNode root;

    /// <summary>
    /// One pass over the tree. Without a tree the behaviour fails.
    /// </summary>
    public BehaviourNode.Status OnUpdateBehaviour()
    {
        return root == null ? BehaviourNode.Status.FAILURE : root.Tick(this);
    }

    public void ResetBehaviour()
    {
        if (root != null)
        {
            root.ResetNode();
        }
    }
}
