/*
 * Keeps one static SQLite connection to the file named by SQLiteDatabaseName, so the name must be
 * set before opening. execSql opens the connection on demand and closes it afterwards only if it
 * did the opening itself. A caller who calls OpenDB first keeps the connection across several
 * queries until CloseDB.
 */
using UnityEngine;
using System.Data;

public class SqlStaticWrapper{

	private static SqliteDatabase _sqliteDb = null;

	private static string _strSqliteDbName = string.Empty;
	public static string SQLiteDatabaseName {
		set { _strSqliteDbName = value; }
		get { return _strSqliteDbName;	}
	}
	
	public SqlStaticWrapper()
	{
	}
	
	//----------------------------------------------------------
	//! @brief	insert, update, delete用
	//----------------------------------------------------------
	public static bool OpenDB()
	{
		_sqliteDb = new SqliteDatabase();
		if (_sqliteDb == null) return false;

		_sqliteDb.Open(_strSqliteDbName);
		return true;
	}
	
	/// <summary>
	/// Safe to call when already closed. It always returns true.
	/// </summary>
	public static bool CloseDB()
	{
		if (_sqliteDb != null) {
			_sqliteDb.Close();
			_sqliteDb = null;
		}
		return true;
	}

	public static bool isOpendDB()
	{
		return ! ( _sqliteDb == null );
	}
	
	public static string getOpenDBName()
	{
		if (isOpendDB()) {
			return _strSqliteDbName;
		}
		return string.Empty;
	}

	public static DataTable execSql(string strSql, bool execOpen = true)
	{
		// A null or empty query returns null without touching the connection. A closed database
		// with execOpen false also returns null.
		if (strSql == null || strSql.Length <= 0)
		{
			return null;
		}
		bool blnAlreadyOpened = true;
		if (! isOpendDB())
		{
			if (execOpen)
			{
				OpenDB();
				blnAlreadyOpened = false;
			}
			else
			{
				return null;
			}
		}
		
		DataTable table = _sqliteDb.ExecuteQuery(strSql);

		// Only a connection opened by this call is closed here, so a connection the caller opened
		// stays open for its later queries.
		if (execOpen && !blnAlreadyOpened)
		{
			CloseDB();
		}

		return table;
	}
		
}
