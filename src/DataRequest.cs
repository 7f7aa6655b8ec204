/*
 * Routes data requests through a provider that keeps one template per DataRequestIdEnum value,
 * indexed by the value cast to int. DataProviderLocal registers the insert and select templates.
 * Its RequestData wraps the chosen template in a new DataRequest_Local and hands it to
 * SerializationManager. There, OnStart runs the template's SQL against the local database at once
 * and stores the table. If FinalizeRequest then succeeds, the table goes to the callback;
 * otherwise the request waits in a queue that is polled each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataRequestTemplate
{
	public DataRequestIdEnum id;
	public DataProvider dataProvider;//bridge between this and OS-specific cloud/database methods
}

public class DataRequest
{
	public DataRequestTemplate template;
	protected DataTable dataTable;
	/// <summary>
	/// May be null; DispatchResults then does nothing.
	/// </summary>
	public OnRetrieveDataDelegate onRetrieveDelegate;
	public Dictionary<string, string> values;

	/**
	* Construct a Completed DataRequest
	*/
	public DataRequest()
	{
	}

	/**
	* Stores the request parameters and hands the request over to the SerializationManager.
	*/
	public void StartRequest(DataRequestTemplate _template, Dictionary<string, string> _values, OnRetrieveDataDelegate _onRetrieveDelegate)
	{
		// The fields must be set before RunDataRequest, because it calls OnStart immediately and
		// OnStart reads template and values.
		template = _template;
		values = _values;
		onRetrieveDelegate = _onRetrieveDelegate;

		SerializationManager.Instance.RunDataRequest(this);
	}

	/*
	 * Called when we should start the request.
	*/
	public virtual void OnStart()
	{
	}

	/**
	* Called when we have the data and should finalize this request.
	* @return true if the request finished successfully.
	*/
	public virtual bool FinalizeRequest()
	{
		// Returning true makes RunDataRequest finish and dispatch the request at once; only an
		// override returning false gets it queued.
		return true;
	}

	/**
	* Called when we are done with this request.
	*/
	public virtual void DispatchResults()
	{
		if (onRetrieveDelegate != null)
		{
			onRetrieveDelegate(dataTable);
		}
	}

}

public abstract class DataProvider
{
	/// <summary>
	/// The slot for an id is (int)id, so this sizing fits only ids numbered 0 to count − 1.
	/// </summary>
	protected DataRequestTemplate[] m_requestArr = new DataRequestTemplate[Enum.GetValues(typeof(DataRequestIdEnum)).Length];

	public virtual void Init()
	{
		int enumSize = Enum.GetValues(typeof(DataRequestIdEnum)).Length;
		for (int i = 0; i < enumSize; i++)
		{
			// Ids without a registered template stay null and are skipped.
			if (m_requestArr[i] != null)
			{
				m_requestArr[i].dataProvider = this;
			}
		}
	}

	public abstract void RequestData(DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate);
}

public class DataRequestTemplate_Local : DataRequestTemplate
{
	public double timestamp;

	public DataRequestTemplate_Local()
	{
		// Set once per template instance, when the provider's Init creates it, not once per
		// request.
		timestamp = TimeManager.UtcTime;
	}

	public virtual DataTable Run(Dictionary<string, string> values)
	{
		return null;
	}
}

public class DataRequestTemplate_SelectSimple : DataRequestTemplate_Local
{
	public DataRequestTemplate_SelectSimple()
	{
	}

	/// <summary>
	/// Uses only the keys: every key except "Table" becomes a column. For example,
	/// {"Table":"Scores", "Name":"", "Points":""} gives "SELECT Name, Points FROM Scores". On an
	/// SQLite error, the error is logged and null is returned.
	/// </summary>
	public override DataTable Run(Dictionary<string, string> values)
	{
		SqliteDatabase database = SerializationManager.Instance.OpenDatabase(false);

		DataTable table = null;

		string query = string.Empty;
		query += "SELECT ";

		int fieldCount = 0;
		foreach (KeyValuePair<string, string> pair in values)
		{
			if (pair.Key != "Table")
			{
				if (fieldCount++ > 0)
				{
					query += ", ";
				}

				query += pair.Key;
			}
		}

		query += " FROM " + values["Table"];

		try
		{
			table = database.ExecuteQuery(query);
		}
		catch (SqliteException e)
		{
			UnityEngine.Debug.LogError("[DB Exception]: " + e.ToString() + "\n" + query);
		}
		return table;
	}
}

public class DataRequestTemplate_InsertUnique : DataRequestTemplate_Local
{
	public DataRequestTemplate_InsertUnique()
	{
	}

	/// <summary>
	/// Replaces a row by deleting on the primary key and then inserting, inside one BEGIN/END
	/// script. Values are pasted verbatim, so text values must carry their own quotes.
	/// {"Table":"Stats", "PrimaryKey":"Id", "Id":"5", "Name":"'x'"} gives "BEGIN; DELETE FROM Stats
	/// WHERE Id = 5; INSERT INTO Stats ( Id, Name ) VALUES( 5, 'x' ); END;". The callback always
	/// receives null.
	/// </summary>
	public override DataTable Run(Dictionary<string, string> values)
	{
		SqliteDatabase database = SerializationManager.Instance.OpenDatabase(false);

		string table = values["Table"];
		// values must also hold an entry whose key is this column name; its value supplies the
		// DELETE condition.
		string uniqueKeyName = values["PrimaryKey"];
		List<KeyValuePair<string, string>> valuesList = new List<KeyValuePair<string, string>>();

		foreach (KeyValuePair<string, string> pair in values)
		{
			if (pair.Key != "Table" && pair.Key != "PrimaryKey")
			{
				valuesList.Add(pair);
			}
		}

		int size = valuesList.Count;

		string query = "BEGIN; DELETE FROM " + table + " WHERE " + uniqueKeyName + " = " + values[uniqueKeyName] + "; INSERT INTO " + table + " ( ";
		for (int i = 0; i < size; i++)
		{
			if (i > 0)
			{
				query += ", ";
			}
			query += valuesList[i].Key;
		}
		query += " ) VALUES( ";
		for (int i = 0; i < size; i++)
		{
			if (i > 0)
			{
				query += ", ";
			}
			query += valuesList[i].Value;
		}
		query += " ); END;";

		try
		{
			database.ExecuteScript(query);
		}
		catch (SqliteException e)
		{
			UnityEngine.Debug.LogError("[DB Exception]: " + e.ToString() + "\n" + query);
		}
		return null;
	}
}

public class DataRequest_Local : DataRequest
{
	/**
	* Construct a Completed DataRequest
	*/
	public DataRequest_Local()
	{
	}

	public override void OnStart()
	{
		DataRequestTemplate_Local localTemplate = template as DataRequestTemplate_Local;
		// Runs synchronously, so dataTable is set before FinalizeRequest and DispatchResults are
		// called.
		dataTable = localTemplate.Run(values);
	}
}

public class DataProviderLocal : DataProvider
{
	public DataProviderLocal()
	{
	}

	override public void Init()
	{
		m_requestArr[(int)DataRequestIdEnum.insertUnique] = new DataRequestTemplate_InsertUnique();
		m_requestArr[(int)DataRequestIdEnum.selectSimple] = new DataRequestTemplate_SelectSimple();

		// The base call runs after the slots are filled so that each registered template is linked
		// back to this provider.
		base.Init();
	}

	public override void RequestData(DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate)
	{
		DataRequest_Local request = new DataRequest_Local();
		request.StartRequest(m_requestArr[(int)requestId], values, onRetrieveDelegate);
	}
}

public class DataProviderServer : DataProvider
{
	public DataProviderServer()
	{
	}

	public override void RequestData(DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate)
	{
	}
}
