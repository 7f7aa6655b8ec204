// Stands in for the Unity SQLite kit (SqliteDatabase, DataTable, DataRow, SqliteException): a replacement over Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A database file under Application.persistentDataPath, made when it does not exist yet: from the
/// database file shipped under Application.streamingAssetsPath, or by running the shipped script
/// "dbName.sql" (the schema), or empty when nothing is shipped.
/// Each call opens and closes its own connection. Values may be passed as parameters @p0, @p1, ...
/// </summary>
public class SqliteDatabase
{
    readonly string m_path;

    public SqliteDatabase(string dbName) : this(dbName, false) { }

    /// <summary>The game asks only for the persistent copy (useOriginal false).</summary>
    public SqliteDatabase(string dbName, bool useOriginal)
    {
        string shipped = Path.Combine(Application.streamingAssetsPath, dbName);
        m_path = Path.Combine(Application.persistentDataPath, dbName);
        if (File.Exists(m_path)) return;
        if (File.Exists(shipped)) File.Copy(shipped, m_path);
        else if (File.Exists(shipped + ".sql")) ExecuteScript(File.ReadAllText(shipped + ".sql"));
    }

    Microsoft.Data.Sqlite.SqliteConnection Open()
    {
        var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder
        {
            DataSource = m_path,
            Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWriteCreate,
            Pooling = false,
        };
        var connection = new Microsoft.Data.Sqlite.SqliteConnection(builder.ToString());
        connection.Open();
        return connection;
    }

    T Run<T>(string query, object[] args, Func<Microsoft.Data.Sqlite.SqliteCommand, T> body)
    {
        try
        {
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = query;
                for (int i = 0; args != null && i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return body(command);
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new SqliteException(e.Message + " (" + Path.GetFileName(m_path) + ")", e);
        }
    }

    /// <summary>Rows of the first result set. Integers come back as int (long beyond its range), NULL as null.</summary>
    public DataTable ExecuteQuery(string query, params object[] args)
    {
        return Run(query, args, command =>
        {
            DataTable table = new DataTable();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DataRow row = new DataRow();
                    for (int c = 0; c < reader.FieldCount; c++)
                    {
                        object v = reader.IsDBNull(c) ? null : reader.GetValue(c);
                        if (v is long l && l >= int.MinValue && l <= int.MaxValue) v = (int)l;
                        row[reader.GetName(c)] = v;
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        });
    }

    /// <summary>One statement; returns the number of rows changed.</summary>
    public int ExecuteNonQuery(string query, params object[] args)
    {
        return Run(query, args, command => command.ExecuteNonQuery());
    }

    /// <summary>Several statements separated by ';' run in order.</summary>
    public void ExecuteScript(string script, params object[] args)
    {
        Run(script, args, command => command.ExecuteNonQuery());
    }

    /// <summary>No connection stays open between calls: nothing to release.</summary>
    public void Close()
    {
    }
}

public class DataTable
{
    public readonly List<DataRow> Rows = new List<DataRow>();
}

public class DataRow
{
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public object this[string column]
    {
        get { return m_values[column]; }
        set { m_values[column] = value; }
    }
}

public class SqliteException : Exception
{
    public SqliteException(string message, Exception inner) : base(message, inner) { }
}
