/*
 * Keeps a single live component that owns the local data provider, runs data requests and stores
 * values in the Config table of the database named by Statistics.databaseFileName. Awake chooses
 * the instance and sets up DataProviderLocal. OnInit compares the stored version with version and
 * deletes the file at databasePath when they differ. OnPostInit loads phone-call progress in a
 * coroutine. The has… flags record whether each Config row is known to exist, so later saves
 * choose UPDATE or INSERT.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using System.Linq;

public class SerializationManager : GenericComponent, IManager {
    private static SerializationManager ms_instance;
    public List<string> mapIdList;
    [NonSerialized] public DataProvider dataProvider;

    public static SerializationManager Instance { get { return SerializationManager.ms_instance; } }

    /// <summary>
    /// The version is kept in the same database as the rows it guards.
    /// </summary>
    public static string databaseFileName { get { return Statistics.databaseFileName; } }

    public static string databasePath { get { return Application.persistentDataPath + "/" + SerializationManager.databaseFileName; } }

    public static int version { get { return 3; } }

    public bool UseOriginalDB { get; set; }

    private void Awake() {
        // The first instance wins; a later one destroys only its own component, not its
        // GameObject.
        if (SerializationManager.ms_instance != null) {
            GameObject.DestroyImmediate(this);
        } else {
            SerializationManager.ms_instance = this;
            dataProvider = new DataProviderLocal();
            dataProvider.Init();
        }
    }

    void OnDestroy () {
        // The reference check keeps a rejected duplicate's destruction from clearing the live
        // instance.
        if ( System.Object.ReferenceEquals ( ms_instance, this ) ) {
            ms_instance = null;
        }
    }

    public IEnumerator CoPostInit () {
        // Called here for its side effect of setting hasPhonecallsIds; the returned list is not
        // kept.
        LoadPhonecallsPlayedIds();
        LoadPhonecallsPlayedData();
        yield return null;
    }

    public void OnPostInit() {
        StartCoroutine( CoPostInit() );
    }

    public int defaultRows = 10;
    public int defaultColumns = 10;

    [NonSerialized] protected List<DataRequest> requestList = new List<DataRequest>();

    void Update () {
        int dataRequestCount = requestList.Count;
        // Iterating backwards lets RemoveAt(i) drop finished requests without shifting entries not
        // yet visited.
        for ( int i = dataRequestCount - 1; i >= 0; --i ) {
            DataRequest request = requestList[i];
            if ( request.FinalizeRequest() ) {
                request.DispatchResults();
                requestList.RemoveAt( i );
            }
        }
    }

    /// <summary>
    /// Runs the request at once and dispatches it if it is already complete; otherwise it stays
    /// queued for Update.
    /// </summary>
    public void RunDataRequest( DataRequest dataRequest ) {
        dataRequest.OnStart();
        if ( dataRequest.FinalizeRequest() ) {
            dataRequest.DispatchResults();
        } else {
            requestList.Add( dataRequest );
        }
    }

    public SqliteDatabase OpenDatabase( bool bUseOriginal = true ) {
        // Each call creates a new SqliteDatabase handle on databaseFileName.
        SqliteDatabase db = new SqliteDatabase( databaseFileName, false );
        return db;
    }

    public static void ResetData() {
        File.Delete( SerializationManager.databasePath );
    }

    /// <summary>
    /// DBversion −1 means no Version row was found or the query failed; cnt is the number of
    /// Version rows. A missing row gives cnt 0 and −1, which skips the reset and inserts version. A
    /// stored "2" deletes and reopens the database and then writes version. A stored "3" writes
    /// nothing.
    /// </summary>
    public void ValidateDatabaseVersion() {
        SqliteDatabase db = OpenDatabase( UseOriginalDB );
        int DBversion = -1;
        int cnt = 0;
        string dbcmd = "SELECT COUNT(*) Cnt, Max(Value) Val FROM Config where Name = 'Version'";

        // Get Version data from Config table
        try {
            DataTable dt = db.ExecuteQuery( dbcmd );
            DataRow result = dt.Rows[0];
            cnt = (int)result["Cnt"];
            System.Object val = result["Val"];
            if ( cnt > 0 ) {
                // A NULL value counts as version 0, which differs from version and so leads to a
                // reset.
                DBversion = ((val == null) ? 0 : Util.ParseInt((string)val));
            }
        } catch ( SqliteException sqlEx ) {
            Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
        }

        // Deletion needs a readable stored version that differs from version; a missing row or
        // failed query never deletes the file.
        if ( !UseOriginalDB && ( ( DBversion >= 0 ) && ( DBversion != version ) ) ) {
            // Reset the database
            db.Close();
            SerializationManager.ResetData();
            db = OpenDatabase( UseOriginalDB );

            // Get Version data from Config table
            try {
                DataTable dt = db.ExecuteQuery( dbcmd );
                DataRow result = dt.Rows[0];
                cnt = (int)result["Cnt"];
                System.Object val = result["Val"];
                if ( cnt > 0 ) {
                    DBversion = ( ( val == null ) ? 0 : Util.ParseInt( (string)val ) );
                }
            } catch ( SqliteException sqlEx ) {
                Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
            }
        }

        if ( DBversion != version ) {
            // Update the version
            try {
                // cnt comes from the latest successful query and chooses UPDATE or INSERT, so
                // Config keeps a single Version row.
                if ( cnt > 0 ) {
                    dbcmd = "UPDATE Config SET Value = '" + SerializationManager.version + "' WHERE Name = 'Version';";
                } else {
                    dbcmd = "INSERT INTO Config ( Name, Value ) VALUES ( 'Version', '" + SerializationManager.version + "' );";
                }
                db.ExecuteNonQuery( dbcmd );
            } catch ( SqliteException sqlEx ) {
                Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
            }
        }
    }

    public void OnInit() {
        // Forcing false here allows the mismatch path in ValidateDatabaseVersion to delete the
        // database.
        UseOriginalDB = false;
        ValidateDatabaseVersion();
    }

    public void SerializeData( SerializationData serializationData ) {
        serializationData.OnSerializeData();
    }

    /*
     * Saving data
     * */

    public string phonecallsStartDate = string.Empty;
    /// <summary>
    /// −1 until a stored value is loaded.
    /// </summary>
    public int phonecallsLastPlayedId = -1;

    /// <summary>
    /// COUNT(*) returns one row even when nothing matches, so cnt 0 means the setting is absent.
    /// Values are copied straight into ScenarioManager.Instance, which must exist. The flags are
    /// set whenever the row exists, even if the date fails to parse, so the next save updates
    /// rather than inserts.
    /// </summary>
    public void LoadPhonecallsPlayedData() {
        int cnt = 0;
        SqliteDatabase db = new SqliteDatabase( Statistics.databaseFileName );
        string dbcmd = "SELECT COUNT(*) Cnt, Value Val FROM Config where Name = 'PhonecallsStartDate'"; // Maybe we should have a dedicate table
        try {
            DataTable dataTable = db.ExecuteQuery( dbcmd );
            if ( dataTable.Rows.Count > 0 ) {
                DataRow result = dataTable.Rows[0];

                cnt = (int)result["Cnt"];
                System.Object val = result["Val"];
                if ( cnt > 0 ) {
                    phonecallsStartDate = val.ToString();
                    DateTime.TryParse( phonecallsStartDate, out ScenarioManager.Instance.phonecallStartDate );
                    hasPhonecallsStartDate = true;
                }
            }

            dbcmd = "SELECT COUNT(*) Cnt, Value Val FROM Config where Name = 'PhonecallsLastPlayedId'";
            dataTable = db.ExecuteQuery( dbcmd );
            if ( dataTable.Rows.Count > 0 ) {
                DataRow result = dataTable.Rows[0];
                cnt = (int)result["Cnt"];
                System.Object val = result["Val"];
                if ( cnt > 0 ) {
                    phonecallsLastPlayedId = int.Parse( val.ToString() );
                    ScenarioManager.Instance.lastPhonecallPlayedId = phonecallsLastPlayedId;
                    hasPhonecallsLastPlayedId = true;
                }
            }
        } catch ( SqliteException sqlEx ) {
            UnityEngine.Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
        }
    }

    private bool hasPhonecallsIds = false;
    private bool hasPhonecallsStartDate = false;
    private bool hasPhonecallsLastPlayedId = false;

    /// <summary>
    /// The ids are stored as one comma-separated string; "4,7,12" gives [4, 7, 12], and empty
    /// entries are dropped, so "" gives an empty list. When the row is missing or the query fails,
    /// an empty list is returned.
    /// </summary>
    public List<int> LoadPhonecallsPlayedIds() {
        List<int> playedIds = new List<int>();

        int cnt = 0;
        string dbcmd = "SELECT COUNT(*) Cnt, Value Val FROM Config where Name = 'PhonecallsPlayedIds'"; // Maybe we should have a dedicate table
        SqliteDatabase db = new SqliteDatabase( Statistics.databaseFileName );
        try {
            DataTable dataTable = db.ExecuteQuery( dbcmd );
            if ( dataTable.Rows.Count > 0 ) {
                DataRow result = dataTable.Rows[0];
                cnt = (int)result["Cnt"];
                System.Object val = result["Val"];
                if ( cnt > 0 ) {
                    playedIds = ( (string) val ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ).Select( int.Parse ).ToList();
                    hasPhonecallsIds = true;
                }
            }
        } catch ( SqliteException sqlEx ) {
            UnityEngine.Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
        }

        return playedIds;
    }

    /// <summary>
    /// [4, 7, 12] is saved as "4,7,12". The UPDATE-or-INSERT choice depends on hasPhonecallsIds,
    /// which only an earlier load or save sets.
    /// </summary>
    public void UpdatePhonecallsPlayedIds( List<int> _ids ) {
        string dbcmd = "SELECT * FROM Config;";
        int cnt = 0;
        SqliteDatabase db = new SqliteDatabase( Statistics.databaseFileName );
        try {
            string[] ids = _ids.Select(i => i.ToString()).ToArray();
            string data = String.Join( ",", ids );
            if ( hasPhonecallsIds ) {
                dbcmd = "UPDATE Config SET Value = '" + data + "' WHERE Name = 'PhonecallsPlayedIds';";
            } else {
                dbcmd = "INSERT INTO Config ( Name, Value ) VALUES ( 'PhonecallsPlayedIds', '" + data + "' );";
                hasPhonecallsIds = true;
            }
            db.ExecuteScript( dbcmd );
        } catch ( SqliteException sqlEx ) {
            UnityEngine.Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
        }
    }

    public void UpdatePhonecallsData( string startDate, int lastPlayedId ) {
        string dbcmd = "SELECT * FROM Config;";
        int cnt = 0;
        SqliteDatabase db = new SqliteDatabase( Statistics.databaseFileName );
        try {
            // Single quotes are doubled to stay inside the SQL literal, e.g. "it's" becomes
            // "it''s".
            string data = startDate.ToString().Replace( "'", "''" );
            if (hasPhonecallsStartDate) {
                dbcmd = "UPDATE Config SET Value = '" + data + "' WHERE Name = 'PhonecallsStartDate';";
            } else {
                dbcmd = "INSERT INTO Config ( Name, Value ) VALUES ( 'PhonecallsStartDate', '" + data + "' );";
                hasPhonecallsStartDate = true;
            }
            db.ExecuteScript( dbcmd );

            // The id is saved by a second statement after the date, with the same UPDATE-or-INSERT
            // choice driven by its own flag.
            data = lastPlayedId.ToString();
            if (hasPhonecallsLastPlayedId) {
                dbcmd = "UPDATE Config SET Value = '" + data + "' WHERE Name = 'PhonecallsLastPlayedId';";
            } else {
                dbcmd = "INSERT INTO Config ( Name, Value ) VALUES ( 'PhonecallsLastPlayedId', '" + data + "' );";
                hasPhonecallsLastPlayedId = true;
            }
            db.ExecuteScript( dbcmd );
        } catch ( SqliteException sqlEx ) {
            UnityEngine.Debug.LogError( "[DB Exception]: " + sqlEx + "\n" + dbcmd );
        }
    }
}

/// <summary>
/// Subclasses put their saving logic in OnSerializeData, which SerializeData calls directly.
/// </summary>
public abstract class SerializationData {
    public abstract void OnSerializeData();
}
