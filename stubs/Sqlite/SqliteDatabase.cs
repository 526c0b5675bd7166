// Stand-in for the Unity SQLite plug-in's SqliteDatabase class, written from its caller
// (SqlStaticWrapper.cs); the plug-in's DataRow, DataTable and SqliteException stay in the game's
// SqliteGame.cs, so this file builds with the game. It hands on to Microsoft.Data.Sqlite. Values
// come back as the game casts them: INTEGER a boxed int (long if out of int range), REAL a double,
// TEXT a string, BLOB a byte[], NULL null. Pooling is off so Close releases the file.
using Microsoft.Data.Sqlite;

public class SqliteDatabase
{
	SqliteConnection connection;

	public void Open(string path)
	{
		Close();
		if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
			throw new SqliteException("Database file not found: " + path);
		var cs = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWrite, Pooling = false };
		try
		{
			connection = new SqliteConnection(cs.ToString());
			connection.Open();
		}
		catch (Microsoft.Data.Sqlite.SqliteException e)
		{
			Close();
			throw new SqliteException("Could not open " + path + ": " + e.Message);
		}
	}

	public DataTable ExecuteQuery(string query)
	{
		if (connection == null) throw new SqliteException("Database is not open");
		var table = new DataTable();
		try
		{
			using (var cmd = connection.CreateCommand())
			{
				cmd.CommandText = query;
				using (var reader = cmd.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
					while (reader.Read())
					{
						var values = new object[reader.FieldCount];
						for (int i = 0; i < values.Length; i++)
						{
							object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
							values[i] = v is long n && n >= int.MinValue && n <= int.MaxValue ? (int)n : v;
						}
						table.AddRow(values);
					}
					while (reader.NextResult()) { }
				}
			}
		}
		catch (Microsoft.Data.Sqlite.SqliteException e)
		{
			throw new SqliteException(e.Message);
		}
		return table;
	}

	public void Close()
	{
		if (connection == null) return;
		connection.Dispose();
		connection = null;
	}
}
