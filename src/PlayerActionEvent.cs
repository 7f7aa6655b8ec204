/// <summary>
/// Base class for queued player actions, tagged with an event type. By default an event is invalid,
/// and any queued event of the same type blocks it. Subclasses override the checks for validity,
/// blocking and source, and the enqueue and dequeue hooks.
/// </summary>
public class PlayerActionEvent
{
    public enum Type
    {
        NONE = -1,
        ATTACK_EVENT = 0,
        PRESS_END_TURN,
    };

    private Type m_Type;

    public PlayerActionEvent( Type type )
    {
        m_Type = type;
    }

    public Type EventType
    {
        get { return m_Type; }
    }

    public virtual bool IsValid(PlayerActionEventQueue owner)
    {
        return false;
    }

    public virtual bool IsValidAtPlay(PlayerActionEventQueue owner)
    {
        return false;
    }

    public virtual bool IsBlockedBy(PlayerActionEvent pae)
    {
        return (EventType == pae.EventType);
    }

    public virtual bool HasSource(CardInstance cardInst)
    {
        return false;
    }

    public virtual void OnEnqueue()
    {
    }

    public virtual void OnDequeue()
    {
    }
}
