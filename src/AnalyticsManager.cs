using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on the analytics prefab beside a ManagerComponent. Events from Statistics are gathered by
/// the EventCollector (cached in a file between sessions) and, on Flush, handed to each transport
/// that the event's declaration names: DeltaDNA and the log file.
/// </summary>
public class AnalyticsManager : GenericComponent, IManager
{
    /// <summary>
    /// Cached events saved under another version are dropped on load.
    /// </summary>
    public const int Version = 1;

    static AnalyticsManager ms_instance = null;

    public static AnalyticsManager Instance
    {
        get { return ms_instance; }
    }

    [Header("DeltaDNA")]
    public string ddnaEnvironmentKey;
    public string ddnaCollectUrl;
    public string ddnaEngageUrl;
    public string ddnaHashSecret;
    [Header("Transports")]
    public bool useTransportFile = true;
    public bool useTransportDeltaDNA = true;

    Dictionary<Statistics.EventOpType, AnalyticsEventDeclaration> m_declarations = new Dictionary<Statistics.EventOpType, AnalyticsEventDeclaration>();
    EventCollector m_collector = new EventCollector();
    List<TransportBase> m_transports = new List<TransportBase>();

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    #region IManager implementation
    public void OnInit()
    {
        foreach (AnalyticsEventDeclaration decl in Statistics.GetEventDeclarations())
        {
            m_declarations[decl.m_type] = decl;
        }

        // Events cached by the previous session are sent with the next flush.
        m_collector.Init();

        if (useTransportFile)
        {
            TransportFile transportFile = new TransportFile();
            transportFile.Init();
            m_transports.Add(transportFile);
        }
        if (useTransportDeltaDNA)
        {
            // Starting the SDK opens a session, which already sends an event.
            TransportDeltaDNA transportDeltaDNA = new TransportDeltaDNA();
            m_transports.Add(transportDeltaDNA);
            transportDeltaDNA.Init(ddnaEnvironmentKey, ddnaCollectUrl, ddnaEngageUrl, ddnaHashSecret);
        }
    }

    public void OnPostInit()
    {
    }
    #endregion

    public AnalyticsEventDeclaration GetEventDeclaration(Statistics.EventOpType eventType)
    {
        return m_declarations[eventType];
    }

    public void AddEvent(Statistics.EventOpType eventType, params object[] values)
    {
        m_collector.AddEvent(eventType, values);
    }

    /// <summary>
    /// Hands the collected events to the transports and empties the collector and its cache file.
    /// </summary>
    public void Flush()
    {
        foreach (TransportBase transport in m_transports)
        {
            foreach (AnalyticsEvent ae in m_collector.m_eventList)
            {
                transport.AddEvent(ae);
            }
            transport.ProcessEvents();
        }
        m_collector.Cleanup();
    }
}
