/*
 * Loads the display name for one weekly-challenge class number. The constructor formats a query
 * from the class number and runs it through the base class's ExecSql, and the read-only ClassNo
 * and ClassName properties expose the row.
 */
using UnityEngine;

/// <summary>
/// 週推挑戦編成ごうカテゴリ名
/// </summary>
public class MasterWeeklyChallengeClassData : BaseMasterData
{
//	SELECT
//		no_class,
//		name
//	FROM
//		master_weekly_challenge_class;

	// カラム
	[SerializeField]
    private short no_class;				// 番号
	[SerializeField]
    private string name;				// 表示名
//	~カラム

	public MasterWeeklyChallengeClassData (int no_class) : base()
	{
		string strSql = string.Format(ContentData.SqlStrings.StrSelectMasterWeekryChallengeClassName, no_class);
		this.ExecSql(strSql);
	}

	public short ClassNo
	{
		get { return no_class; }
		private set { no_class = value; }
	}

	public string ClassName
	{
		get { return name; }
		private set { name = value; }
	}

	~MasterWeeklyChallengeClassData ()
	{
	}

}
