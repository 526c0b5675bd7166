/*
 * Copies one row from the local master SQLite database into the fields of the calling object by
 * reflection. Derived constructors format a query and call ExecSql, which fetches the table
 * through GetDataTable and passes each column of the first row to SetField. A column is stored
 * only when a non-public instance field has exactly that name and one of the handled types.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Data;
using System.IO;

public class BaseMasterData
{
	protected static int SQL_RETURN_SUCCESS = 0;
	protected static int SQL_RETURN_ERROR_UNKNOWN = -1;
	protected static int SQL_RETURN_ERROR_NO_SQL_STRING = -2;
	protected static int SQL_RETURN_ERROR_NO_MASTER = -3;
	
	protected int ExecSql(string sql){
		if(sql == null || sql.Equals(string.Empty)){
			return SQL_RETURN_ERROR_NO_SQL_STRING;
		}

		DataTable table = GetDataTable(sql);
		// When the database file is missing or no row matches, the fields keep their defaults and
		// success is still returned. Only the first row is copied.
		if(table != null && table.Rows.Count > 0){
			DataRow row = table[0];
			foreach (string key in row.Keys)
			{
				// フィールドにセット
				SetField(key, row[key]);
			}
		}
		return SQL_RETURN_SUCCESS;
	}
	
	protected DataTable GetDataTable(string sql){
		string dbPath = ResourceManager.GetLocalPath(ContentData.FILENAME_MASTERDB + ContentData.FILENAME_EXTENSION);
		if(!File.Exists(dbPath)){
			return null;
		}
		// The wrapper keeps the database name in static state, so it is set again before every
		// query.
		SqlStaticWrapper.SQLiteDatabaseName = dbPath;
		return SqlStaticWrapper.execSql(sql, true);
	}
	
	public void SetField(string key, object value){
		if (value == null){
			return;
		}
		FieldInfo field = this.GetType().GetField(key, BindingFlags.FlattenHierarchy | BindingFlags.NonPublic | BindingFlags.Instance);
		if(field == null){
			return;
		}
		
		// Values are unboxed, so the boxed type must match each cast. For example, a short field
		// needs a boxed int (5 becomes (short)5), and a float field needs a boxed double.
		if(field.FieldType == typeof(int)){
			field.SetValue(this, (int)value);
		}
		else if(field.FieldType == typeof(long)){
			field.SetValue(this, (int)value);
		}
		else if(field.FieldType == typeof(short)){
			field.SetValue(this, (short)(int)value);
		}
		else if(field.FieldType == typeof(string)){
			field.SetValue(this, (string)value);
		}
		else if(field.FieldType == typeof(double)){
			field.SetValue(this, (double)value);
		}
		else if(field.FieldType == typeof(float)){
			field.SetValue(this, (float)(double)value);
		}
	}
}
