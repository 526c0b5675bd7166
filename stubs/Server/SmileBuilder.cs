// Stands in for the game's resource pipeline that produced the downloadable databases: builds the .smile SQLite files from src/Data/*.sql,
// and blank placeholders for the opening's movie and music (art that isn't here).
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;

public static class SmileBuilder
{
	public const string MasterPath = "50/00/md_001";
	public const string DownloadListPath = "02/00/dd_001";

	/// <summary>
	/// The folder holding md_001.sql and dd_001.sql: "Data" next to the running assembly when the
	/// project copies them there, else src/Data found by walking up from the assembly's folder.
	/// </summary>
	public static string SqlFolder { get; } = FindSqlFolder();

	static string FindSqlFolder()
	{
		string copied = Path.Combine(AppContext.BaseDirectory, "Data");
		if (File.Exists(Path.Combine(copied, "md_001.sql"))) return copied;
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string candidate = Path.Combine(dir.FullName, "src", "Data");
			if (File.Exists(Path.Combine(candidate, "md_001.sql"))) return candidate;
		}
		throw new DirectoryNotFoundException("src/Data with md_001.sql not found from " + AppContext.BaseDirectory);
	}

	/// <summary>Writes a new SQLite file at smilePath from the SQL script at sqlPath.</summary>
	public static void Build(string sqlPath, string smilePath)
	{
		Run(smilePath, true, File.ReadAllText(sqlPath), null);
	}

	/// <summary>
	/// Writes root/50/00/md_001.smile, then root/02/00/dd_001.smile with the master's row holding
	/// the lowercase hex MD5 of the built master file.
	/// </summary>
	public static void BuildAll(string root)
	{
		string master = Path.Combine(root, MasterPath + ".smile");
		Build(Path.Combine(SqlFolder, "md_001.sql"), master);
		string hash;
		using (var stream = File.OpenRead(master))
			hash = Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();

		string list = Path.Combine(root, DownloadListPath + ".smile");
		Build(Path.Combine(SqlFolder, "dd_001.sql"), list);
		Run(list, false, "UPDATE master_download_list SET file_hash = $hash WHERE file_path = $path",
			cmd => { cmd.Parameters.AddWithValue("$hash", hash); cmd.Parameters.AddWithValue("$path", MasterPath); });

		// ContentData.FILENAME_OPENINGMOVIE and FILENAME_OPENINGMUSIC: a blank movie of one zero byte
		// (WWWManager takes an empty reply for an error), and a sound bundle of one silent second.
		Directory.CreateDirectory(Path.Combine(root, "13", "00"));
		Directory.CreateDirectory(Path.Combine(root, "13", "01"));
		File.WriteAllBytes(Path.Combine(root, "13", "00", "op_001.smile"), new byte[1]);
		File.WriteAllBytes(Path.Combine(root, "13", "01", "op_001.smile"), SilentWav(1f));
	}

	/// <summary>A mono 16-bit WAV of silence, 8000 samples a second.</summary>
	public static byte[] SilentWav(float seconds)
	{
		int rate = 8000, n = (int)(rate * seconds);
		var m = new MemoryStream();
		var w = new BinaryWriter(m);
		w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVE".ToCharArray());
		w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
		w.Write("data".ToCharArray()); w.Write(n * 2); w.Write(new byte[n * 2]);
		return m.ToArray();
	}

	static void Run(string smilePath, bool fresh, string sql, Action<SqliteCommand> bind)
	{
		SQLitePCL.Batteries_V2.Init();
		if (fresh)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(smilePath)));
			File.Delete(smilePath);
		}
		var cs = new SqliteConnectionStringBuilder { DataSource = smilePath, Pooling = false }.ToString();
		using (var connection = new SqliteConnection(cs))
		{
			connection.Open();
			using (var cmd = connection.CreateCommand())
			{
				cmd.CommandText = sql;
				bind?.Invoke(cmd);
				cmd.ExecuteNonQuery();
			}
		}
		SqliteConnection.ClearAllPools();
	}
}
