/*
 * Holds tabular results in memory: a DataTable keeps ordered column names and a list of rows, each
 * row a DataRow mapping column name to value, filled positionally by AddRow.
 */
using System;
using System.Collections.Generic;
public class DataRow : Dictionary<string, object>
{
	public DataRow()
	{
	}
	/// <summary>
	/// Reading a missing column yields null instead of throwing; writing adds or overwrites.
	/// Because it hides the base indexer, access through a Dictionary reference still throws on
	/// missing keys.
	/// </summary>
	public new object this[string column]
	{
		get
		{
			if (base.ContainsKey(column))
			{
				return base[column];
			}
			return null;
		}
		set
		{
			if (base.ContainsKey(column))
			{
				base[column] = value;
			}
			else
			{
				base.Add(column, value);
			}
		}
	}
}
public class DataTable
{
	public List<string> Columns
	{
		get;
		set;
	}
	public List<DataRow> Rows
	{
		get;
		set;
	}
	public DataRow this[int row]
	{
		get
		{
			return this.Rows[row];
		}
	}
	public DataTable()
	{
		this.Columns = new List<string>();
		this.Rows = new List<DataRow>();
	}
	public void AddRow(object[] values)
	{
		if (values.Length != this.Columns.Count)
		{
			throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
		}
		DataRow dataRow = new DataRow();
		for (int i = 0; i < values.Length; i++)
		{
			dataRow[this.Columns[i]] = values[i];
		}
		this.Rows.Add(dataRow);
	}
}
public class SqliteException : Exception
{
	public SqliteException(string message) : base(message)
	{
	}
}
