using System.Collections.Generic;

/// <summary>
/// One way out for analytics events. Init names the transport's usage flag; an event is taken
/// when its declaration's usage flags include it. ProcessEvents sends the taken events, then the
/// base empties the list.
/// </summary>
public class TransportBase
{
    public List<AnalyticsEvent> m_eventList = new List<AnalyticsEvent>();
    protected int m_usageFlag;

    public void Init(int usageFlag)
    {
        m_usageFlag = usageFlag;
    }

    public void AddEvent(AnalyticsEvent ae)
    {
        if ((ae.Declaration.m_usageFlags & m_usageFlag) != 0)
        {
            m_eventList.Add(ae);
        }
    }

    public virtual void ProcessEvents()
    {
        m_eventList.Clear();
    }
}
