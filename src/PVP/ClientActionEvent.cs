/*
 * UnityEvent subclass whose listeners each receive a ClientAction.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PVP
{
    public class ClientActionEvent : UnityEvent<ClientAction>
    {

    }
}
