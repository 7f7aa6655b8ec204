using System;
using UnityEngine;

namespace BTAI
{
    /// <summary>
    /// A node of a bot behaviour tree, kept as a data asset. Tick runs it once for the component that
    /// owns the tree and keeps the result until ResetNode.
    /// </summary>
    public abstract class BehaviourNode : ScriptableObject
    {
        public enum Status
        {
            NONE = -1,
            FAILURE = 0,
            SUCCESS = 1,
            RUNNING = 2,
        }

        [NonSerialized]
        public Status status = Status.NONE;

        public Status Tick(BehaviourComponent context)
        {
            status = OnUpdate(context);
            return status;
        }

        public void ResetNode()
        {
            status = Status.NONE;
        }

        protected abstract Status OnUpdate(BehaviourComponent context);
    }

    /// <summary>
    /// A leaf that acts on the component.
    /// </summary>
    public abstract class BehaviourNodeAction : BehaviourNode
    {
        protected override Status OnUpdate(BehaviourComponent context)
        {
            return OnUpdateAction(context);
        }

        protected abstract Status OnUpdateAction(BehaviourComponent context);
    }

    /// <summary>
    /// Names a node type for the tree editor's menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BTUsableNodeAttribute : Attribute
    {
        public string menuPath;

        public BTUsableNodeAttribute(string menuPath_)
        {
            menuPath = menuPath_;
        }
    }
}
