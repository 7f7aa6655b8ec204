/*
 * Holds one side's pending player actions in first-in, first-out order. Enqueue drops an event
 * that a queued event blocks or that is not valid. Dequeue and HasQueueValidElements clear the
 * whole queue if any event has become invalid. Dequeue also skips events that fail IsValidAtPlay.
 */
using System.Collections.Generic;

public class PlayerActionEventQueue
{
    private List<PlayerActionEvent> events;
    SideLogic sideLogic;

    public PlayerActionEventQueue(SideLogic sideLogic_)
    {
        events = new List<PlayerActionEvent>();
        sideLogic = sideLogic_;
    }

    public SideLogic QueueSideLogic
    {
        get { return sideLogic; }
    }

    private bool IsQueueValid()
    {
        return events.TrueForAll((PlayerActionEvent e) => { return e.IsValid(this); });
    }

    public void Enqueue(PlayerActionEvent ae)
    {
        Util.Assert(ae != null);
        if (!Util.TrueForAny(events, (PlayerActionEvent qe) => { return ae.IsBlockedBy(qe); }))
        {
            if (ae.IsValid(this))
            {
                events.Add(ae);
                ae.OnEnqueue();

                Util.Log("PlayerActionEventQueue.Enqueue->" + ae.ToString());
            }
        }
    }

    public PlayerActionEvent Dequeue()
    {
        // One invalid event discards every pending event, not just itself.
        if (!IsQueueValid())
        {
            events.Clear();
        }

        while (events.Count > 0)
        {
            var ae = events[0];
            // Each event is removed and gets OnDequeue before its play check, so an event rejected
            // at play is dropped, not retried. Null means no playable event remained.
            events.RemoveAt(0);
            ae.OnDequeue();
            if (ae.IsValidAtPlay(this))
            {
                return ae;
            }
        }
        return null;
    }

    public bool HasQueueValidElements()
    {
        if (!IsQueueValid())
        {
            events.Clear();
        }

        return events.Count > 0;
    }

    public void Clear()
    {
        events.Clear();
    }

    public bool HasEventsOfType( PlayerActionEvent.Type eventType )
    {
        return ( events.Find((PlayerActionEvent e) => { return e.EventType == eventType; }) != null );
    }

    public bool HasEventsWithSource( CardInstance source )
    {
        return ( events.Find((PlayerActionEvent e) => { return e.HasSource(source); }) != null );
    }
}
