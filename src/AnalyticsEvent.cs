using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

#region Value

//---------------------------------------
// Value
//---------------------------------------
/// <summary>
/// Object wrapping float, int or string
/// </summary>
[System.Serializable]
public class Value 
{	
	private object 					m_value;											// Wrapped value
	
	//---------------------------------------
	// Construction
	//---------------------------------------
	public Value(int iVal)		                { m_value = iVal; }
	public Value(float fVal)                    { m_value = fVal; }
	public Value(double val)                    { m_value = val; }
	public Value(string strVal)	                { m_value = strVal; }
    public Value(object oVal)                   { m_value = oVal; }
	
	//---------------------------------------
	// Properties
	//---------------------------------------
	public int Int                              { get { return (m_value is int ? (int)m_value : 0); } set { m_value = value; } }
    public bool Bool                            { get { return (m_value is bool ? (bool)m_value : false); } set { m_value = value; } }
    public float Float                          { get { return (m_value is float ? (float)m_value : 0.0f); } set { m_value = value; } }
    public double Double                        { get { return (m_value is double ? (double)m_value : 0.0f); } set { m_value = value; } }
	public string String                        { get { return (m_value is string ? (string)m_value : string.Empty); } set { m_value = value; } }
    public System.Object Object                 { get { return m_value; } }
	
	//---------------------------------------
	// General Functions
	//---------------------------------------
	public bool IsString()		                { return (m_value is string); }
	public bool IsInt()		                    { return (m_value is int); }
	public bool IsBoolean()		                { return (m_value is bool); }
    public bool IsDouble()                      { return (m_value is double); }
    public bool IsFloat()                       { return (m_value is float); }
	/// <summary>
	/// A null value prints as an empty string, not "null".
	/// </summary>
	public override string ToString()			{ return (m_value == null ? string.Empty : m_value.ToString()); }
}

#endregion

#region AnalyticsEvent

//-----------------------------------------------------
// AnalyticsEvent Class
// A logged event for analyitic stat logging
//-----------------------------------------------------
[System.Serializable]
public class AnalyticsEvent 
{
    //-----------------------------------------------------
    // Variables
    //-----------------------------------------------------
    public static int UseTransportFile      = (1<<0);
    public static int UseTransportFlurry    = (1<<1);
    public static int UseTransportDeltaDNA  = (1<<2);
    /// <summary>
    /// The flags are separate bits (1, 2, 4), so UseAll is 7. A declaration's m_usageFlags can
    /// combine any of them.
    /// </summary>
    public static int UseAll                = (UseTransportFile | UseTransportFlurry | UseTransportDeltaDNA);

    public double                           m_timestamp;    // The client time that the event occured
    public List<Value>                      m_params 	    = new List<Value>();   // List of parameters passed with this event
    public Statistics.EventOpType           m_type;         // The unique type for this event (eg. login, win)

    //-----------------------------------------------------
    // Constructors 
    //-----------------------------------------------------
    public AnalyticsEvent()
    { }

    //-----------------------------------------------------
    // Properties
    //-----------------------------------------------------
    public AnalyticsEventDeclaration Declaration { get { return AnalyticsManager.Instance.GetEventDeclaration(m_type); } }

    //-----------------------------------------------------
    // Functions 
    //-----------------------------------------------------
    public void AddParam( int iVal )            { m_params.Add( new Value(iVal) ); }
    public void AddParam( float fVal )          { m_params.Add( new Value(fVal) ); }
    public void AddParam( double val )          { m_params.Add( new Value(val) ); }
    public void AddParam( string strVal )       { m_params.Add( new Value(strVal) ); }
    /// <summary>
    /// Values from AddParams arrive as object, so this overload wraps the boxed value as is. A
    /// boxed int still reports IsInt, and a boxed bool reports IsBoolean.
    /// </summary>
    public void AddParam( object oVal )         { m_params.Add( new Value(oVal) ); }
    public void AddParams( System.Object[] values )
    {
        if( values != null )
        {
            int iCount = values.Length;    
            for( int i=0; i<iCount; ++i )
                AddParam( values[i] );
        }
    }

    /// <summary>
    /// Throws if index is past the declared names. Unlike ToString, this does not tolerate extra
    /// values.
    /// </summary>
    public string GetParamName( int index )    { return Declaration.m_paramNameList[index]; }
    public object GetParamValue( int index )   { return m_params[index].Object; }
    
    //-----------------------------------------------------
    // JSon String in format of:
    //      "GameStart":     {"OpDate": "1/5/2013 17:36:29",  "UserCountry": "NZ"}
    //-----------------------------------------------------
    public void DebugDump()
    {
        Debug.Log( "AnalyticsManager.DebugDump: " + this.ToString() );
    }

    //-----------------------------------------------------
    // JSon String in format of:
    //      "GameStart":     {"OpDate": "1/5/2013 17:36:29",  "UserCountry": "NZ"}
    //-----------------------------------------------------
    public override string ToString()
    {
        AnalyticsEventDeclaration decl = AnalyticsManager.Instance.GetEventDeclaration(m_type);

        // Create the event type string
        string str = "\"" + decl.m_name + "\": {";

        // Add all of the params to the string
        int iCount = m_params.Count;
        int iNameCount = decl.m_paramNameList.Count;
        for( int iParam=0; iParam<iCount; ++iParam )
        {
            // Values beyond the declared names get a blank name rather than throwing. Every value
            // is quoted, whatever its type. For example, two params give "GameStart": {"OpDate":
            // "...", "UserCountry": "NZ" }.
            string s0 =  (iParam < iNameCount ? decl.m_paramNameList[iParam] : " ");
            string s1 = m_params[iParam].ToString();
            // The last pair ends with a space instead of ", ", so there is no trailing comma.
            string s2 = (iParam < iCount-1 ? ", " : " ");
            str += string.Format( "\"{0}\": \"{1}\"{2}", s0, s1, s2 );
        }
        str += "}";
       return str;
    }
}


//-----------------------------------------------------
// AnalyticsEventDeclaration class
// Holds all the properties for a single event declaration.
//-----------------------------------------------------
public class AnalyticsEventDeclaration
{
    //-----------------------------------------------------
    // Variables 
    //-----------------------------------------------------
    public Statistics.EventOpType               m_type;         // The event type (eg. Login, UpdatePlayer)
    public string                               m_name;         // The event name (matching the type in a string format)
    public int                                  m_usageFlags;   // Which transport types should use this event
    public List<string>                         m_paramNameList= new List<string>(); // The list of args. Must match the args sent with the event.


    //-----------------------------------------------------
    // Constructor
    //-----------------------------------------------------
    public AnalyticsEventDeclaration( Statistics.EventOpType eEventType, int usageFlags, params string[] paramNames )
    {
        m_type = eEventType;
        m_usageFlags = usageFlags;
        // Enum.GetName returns null for a value that is not a defined EventOpType member.
        m_name = Enum.GetName( typeof(Statistics.EventOpType), m_type );

        // Calling with no names gives an empty array and an empty list. Passing null explicitly
        // throws here.
        foreach( string param in paramNames )
        {
            m_paramNameList.Add( param );
        }
    }
}


#endregion

#region EventCollector

//-----------------------------------------------------
// EventCollector class
// Gathers all the events until they are sent.
// Also manages a file to be stored on suspension
//-----------------------------------------------------
public class EventCollector
{
    //-----------------------------------------------------
    // Variables 
    //-----------------------------------------------------
    public List<AnalyticsEvent>         m_eventList    	= new List<AnalyticsEvent>();
    /// <summary>
    /// The leading "/" is needed because the name is appended directly to
    /// Application.persistentDataPath.
    /// </summary>
    private string                      m_saveFileName 	= "/analytics.dat";					// File name for persistent data across sessions

    //-----------------------------------------------------
    // Properties
    //-----------------------------------------------------
    private int  CacheSize                      { get { return 5; } }
    private string FileName                     { get { return Application.persistentDataPath + m_saveFileName; } }
    
    //-----------------------------------------------------
    // Constructor 
    //-----------------------------------------------------
    public EventCollector() 
    {
    }

    //-----------------------------------------------------
    // AddEvent 
    // Adds an event to a pending list until the cache is full and then dumped.
    //-----------------------------------------------------
    public void AddEvent(Statistics.EventOpType eventType, params object[] values )
    {
        // Create a new event
        AnalyticsEvent newEvent = new AnalyticsEvent();
        newEvent.m_type = eventType;
        // The first parameter of every event is always the time from TimeManager.UtcTime, so
        // caller values start at index 1 and each declaration must list the time's name before the
        // caller's parameter names.
        newEvent.m_timestamp = TimeManager.UtcTime;
        newEvent.AddParam(TimeManager.UtcTime);
        newEvent.AddParams(values);
        m_eventList.Add(newEvent);

        // Debug
        if (SystemSettings.Instance.showEventLogs)
            newEvent.DebugDump();

        // Dump events if size exceeded
        if (m_eventList.Count >= CacheSize)
            AnalyticsManager.Instance.Flush();
        else
            DumpToFile();
    }

    //-----------------------------------------------------
    // Init
    //-----------------------------------------------------
    public void Init()
    {
        if( File.Exists( FileName ) )
        {
            // Clear out all current events
            m_eventList.Clear();

            // Load new events
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            FileStream obSave = File.Open( FileName, FileMode.Open );
            EventCache cache = bf.Deserialize( obSave ) as EventCache;

            // Check for valid data
            if( cache != null && cache.m_version == AnalyticsManager.Version )
            {
                m_eventList = cache.m_eventList;
            }

            obSave.Close();
        }
    }

    //-----------------------------------------------------
    // Cleanup 
    //-----------------------------------------------------
    public void Cleanup()
    {
        m_eventList.Clear();
        // Writing the now-empty list overwrites the saved file, so a later Init does not reload
        // events that were already handled.
        DumpToFile();
    }


    //-----------------------------------------------------
    // Dump to File 
    //-----------------------------------------------------
    private void DumpToFile()
    {
        // Make a cache object to hold the events
        EventCache saveCache = new EventCache();
        saveCache.m_version = AnalyticsManager.Version;
        // This shares the live list rather than copying it. That is harmless only because it is
        // serialized straight away below.
        saveCache.m_eventList = m_eventList;

        // Write out the saved data
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // File.Create truncates any existing file, so the file always holds exactly the current
        // pending list.
        FileStream obSave = File.Create( FileName );
        bf.Serialize(obSave, saveCache);
        obSave.Close();
    }

    //-----------------------------------------------------
    // EventCache class - for persistance
    //-----------------------------------------------------
    [System.Serializable]
    public class EventCache
    {
        public int                      m_version;      // Can be used for when old cached event data is no longer applicable otherwise it will be used to upload old games logs
        public List<AnalyticsEvent>     m_eventList;    // Events to process
        
        //-----------------------------------------------------
        // Constructor 
        //-----------------------------------------------------
        public EventCache()
        {
            
        }
    }
}

#endregion

#region Transport

//---------------------------------------
// TransportDeltaDNA
//---------------------------------------
class TransportDeltaDNA : TransportBase
{
    //-----------------------------------------------------
    // Constructor 
    //-----------------------------------------------------
    public TransportDeltaDNA()
    {
    }

    //-----------------------------------------------------
    // ProcessEvents 
    //-----------------------------------------------------
    public override void ProcessEvents()
    {
        int iCount = m_eventList.Count;
        for( int i=0; i<iCount; ++i )
        {
            // Get the event
            AnalyticsEvent ae = m_eventList[i];
            AnalyticsEventDeclaration decl = ae.Declaration;

            // Create the event for DeltaDNA
            DeltaDNA.GameEvent deltaDnaEvent = new DeltaDNA.GameEvent( decl.m_name );

            // Check for no params
            if( decl.m_paramNameList.Count <= 0 )
            {
                // An event whose declaration has no names is recorded bare, even if values were
                // added to it.
                DeltaDNA.DDNA.Instance.RecordEvent( deltaDnaEvent );
            }
            // Add the param names and values
            else
            {
                // Check the name and value size match
                if( decl.m_paramNameList.Count != ae.m_params.Count )
                {
                    Debug.Log( "Invalid Parameters for Event: " + ae.ToString() );
                }

                // Add all params in the list
                for( int param=0; param<decl.m_paramNameList.Count && param<ae.m_params.Count; ++param )
                {
                    // Skip adding OpDate since these data points will have server dates
                    if( decl.m_paramNameList[param] != "OpDate" )
                    {
                        // Convert types
                        if( ae.m_params[param].IsBoolean() )
                        {
                            deltaDnaEvent.AddParam( decl.m_paramNameList[param], ae.m_params[param].Bool );
                        }
                        else if( ae.m_params[param].IsInt() )
                        {
                            deltaDnaEvent.AddParam( decl.m_paramNameList[param], ae.m_params[param].Int );
                        }
                        else
                        {
                            deltaDnaEvent.AddParam( decl.m_paramNameList[param], ae.m_params[param] );
                        }
                    }
                }

                // Send the event to DeltaDNA
                DeltaDNA.DDNA.Instance.RecordEvent( deltaDnaEvent );
            }
        }

        // Runs only after every event in the list has been passed to DeltaDNA.
        base.ProcessEvents();
    }

    //-----------------------------------------------------
    // Init 
    //-----------------------------------------------------
    public void Init(string envKey, string collectUrl, string engageUrl, string hashSecret)
    {
        //------------------------------------------
        // Setup all events to be used
        //------------------------------------------
        Init( AnalyticsEvent.UseTransportDeltaDNA );
        

        //------------------------------------------
        // deltaDNA setup
        //------------------------------------------
        DeltaDNA.DDNA.Instance.SetTimestampFunc(() => MelmeVio.Time.ServerTime.Instance == null ? DateTime.Now : MelmeVio.Time.ServerTime.Instance.GetServerTime());

        // The session handlers are attached before StartSDK, so they are in place when the SDK
        // begins its session.
        DeltaDNA.DDNA.Instance.OnNewSession += Statistics.SendStartSessionEvent;
        DeltaDNA.DDNA.Instance.OnEndSession += Statistics.SendEndSessionEvent;
        DeltaDNA.DDNA.Instance.SetLoggingLevel( DeltaDNA.Logger.Level.DEBUG );
        DeltaDNA.DDNA.Instance.ClientVersion = Application.version;
        // An empty secret is turned into null, so an empty string is never set as the hash secret.
        DeltaDNA.DDNA.Instance.HashSecret = (String.IsNullOrEmpty(hashSecret)) ? null : hashSecret;
        DeltaDNA.DDNA.Instance.StartSDK( envKey, collectUrl, engageUrl );
    }
}



//---------------------------------------
// TransportFile 
//---------------------------------------
public class TransportFile : TransportBase
{
    /// <summary>
    /// This file is separate from EventCollector's "/analytics.dat". One is an appended text log,
    /// the other the binary pending cache.
    /// </summary>
    private string 					m_saveFileName 	= "/analytics.log";

    private string FileName                         { get { return Application.persistentDataPath + m_saveFileName; } }

    //-----------------------------------------------------
    // Init 
    //-----------------------------------------------------
    public void Init()
    {
        //------------------------------------------
        // Setup all events to be used
        //------------------------------------------
        Init( AnalyticsEvent.UseTransportFile );
    }

    //-----------------------------------------------------
    // ProcessEvents 
    //-----------------------------------------------------
    public override void ProcessEvents()
    {
        // Build the log string of all events
        string eventLogs = string.Empty;
        foreach( AnalyticsEvent ae in m_eventList )
        {
            // Each event is written as one line using its ToString form, ending with "\r\n".
            eventLogs += ae.ToString() + "\r\n";
        }

        // Dump the list to the file
        System.IO.File.AppendAllText( FileName, eventLogs );
        
        // Runs only after the whole batch has been appended.
        base.ProcessEvents();
    }
}

#endregion
