// Stand-in for the game's server, written from the client's code: the few master tables the
// server needs, read from the md_001.smile that SmileBuilder builds from src/Data/md_001.sql.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

public class Master
{
	public List<Rec> Music = new List<Rec>(), Story = new List<Rec>(), Costume = new List<Rec>(), Goods = new List<Rec>(),
		LevelPattern = new List<Rec>(), Rank = new List<Rec>(), Mail = new List<Rec>(), WeeklyClass = new List<Rec>();

	public static Master Load(string path)
	{
		var m = new Master();
		if (!File.Exists(path)) return m;
		SQLitePCL.Batteries_V2.Init();
		var cs = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString();
		using (var db = new SqliteConnection(cs)) {
			db.Open();
			m.Music = Query(db, "SELECT * FROM master_music ORDER BY mid, challenge_level");
			m.Story = Query(db, "SELECT chapter, selection FROM master_story ORDER BY chapter, selection");
			m.Costume = Query(db, "SELECT * FROM master_costume");
			m.Goods = Query(db, "SELECT * FROM master_goods");
			m.LevelPattern = Query(db, "SELECT * FROM master_level_pattern");
			m.Rank = Query(db, "SELECT * FROM master_rank ORDER BY rank");
			m.Mail = Query(db, "SELECT * FROM master_mail");
			m.WeeklyClass = Query(db, "SELECT * FROM master_weekly_challenge_class ORDER BY no_class");
		}
		return m;
	}

	/// <summary>All rows of a fixed query; a missing table gives no rows.</summary>
	public static List<Rec> Query(SqliteConnection db, string sql)
	{
		var rows = new List<Rec>();
		try {
			using (var cmd = db.CreateCommand()) {
				cmd.CommandText = sql;
				using (var r = cmd.ExecuteReader()) {
					while (r.Read()) {
						var row = new Rec();
						for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
						rows.Add(row);
					}
				}
			}
		} catch (SqliteException) { }
		return rows;
	}

	/// <summary>The costume (pid below 11) or goods row of an item at a level.</summary>
	public Rec Item(int cid, int pid, int idItem, int level)
	{
		return (pid < 11 ? Costume : Goods).FirstOrDefault(r => r.I("cid") == cid && r.I("pid") == pid && r.I("id_item") == idItem && r.I("level_item") == level);
	}

	public Rec MusicRow(int mid, int level) { return Music.FirstOrDefault(r => r.I("mid") == mid && r.I("challenge_level") == level); }
	public Rec RankRow(int rank) { return Rank.FirstOrDefault(r => r.I("rank") == rank); }
	public Rec MailRow(int idMail) { return Mail.FirstOrDefault(r => r.I("id_mail") == idMail); }

	/// <summary>Experience that completes a level of a pattern, or -1 when the pattern has no such level.</summary>
	public int NeedExp(int pattern, int level)
	{
		var row = LevelPattern.FirstOrDefault(r => r.I("id_level_pattern") == pattern && r.I("level") == level);
		return row == null ? -1 : row.I("need_exp_value");
	}

	public int TopWeeklyClass { get { return WeeklyClass.Count == 0 ? 3 : WeeklyClass.Max(r => r.I("no_class")); } }
}
