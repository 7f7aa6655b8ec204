/*
 * Runs one-off SQLite operations on the statistics database file, opening a new SqliteDatabase per
 * call; SQLite errors are logged and turned into -1 or false.
 */
using UnityEngine;

public class SQLUtil
{
	public static int GetLastAutoIncId(string tableName)
	{
		// Doubling single quotes keeps the table name inside the string literal; sqlite_sequence
		// stores each AUTOINCREMENT table's last id.
		string text = "SELECT seq FROM sqlite_sequence where name='" + (tableName ?? string.Empty).Replace("'", "''") + "';";
		SqliteDatabase sqliteDatabase = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			DataTable dataTable = sqliteDatabase.ExecuteQuery(text);
			if (dataTable.Rows.Count <= 0)
			{
				// No row means that table has no AUTOINCREMENT entry yet.
				return -1;
			}
			return (int)dataTable.Rows[0]["seq"];
		}
		catch (SqliteException ex)
		{
			Util.Assert(false);
			UnityEngine.Debug.LogError("[DB Exception]: " + ex + " query=" + text);
			return -1;
		}
	}

	public static bool ExecuteScript(string sqlScript)
	{
		Util.Assert(sqlScript != null && sqlScript.Length > 0);
		SqliteDatabase sqliteDatabase = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			sqliteDatabase.ExecuteScript(sqlScript);
			return true;
		}
		catch (SqliteException ex)
		{
			Util.Assert(false);
			UnityEngine.Debug.LogError("[DB Exception]: " + ex);
			return false;
		}
	}
}
