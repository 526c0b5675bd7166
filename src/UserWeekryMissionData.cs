/*
 * Holds the user's weekly challenge class, points and deadline, and turns them into display
 * strings. A NextPoint of -1 marks the top class. UpdateForLimitTime stores a short remaining-time
 * text that GetForLimitTime returns, refreshing it first only when asked.
 */
using UnityEngine;

//=============================================================================
/// <summary>
/// ユーザー：ウィークリーミッションデータ
/// </summary>
//=============================================================================
public class UserWeekryMissionData : BaseData 
{
	#region フィールド
	[SerializeField] private long limit_date;
	[SerializeField] private int next_point;
	[SerializeField] private int no_class;
	[SerializeField] private int point;
	[SerializeField] private string for_limit_time;
	#endregion
	
	#region プロパティ
	/// <summary>期限日時</summary>
	public long LimitDate
	{
		get { return limit_date; }
		private set { limit_date = value; }
	}
	/// <summary>次クラスまで必要</summary>
	public int NextPoint
	{
		get { return next_point; }
		private set { next_point = value; }
	}
	/// <summary>現在クラス</summary>
	public int NoClass
	{
		get { return no_class; }
		private set { no_class = value; }
	}
	/// <summary>現在ポイント</summary>
	public int Point
	{
		get { return point; }
		private set { point = value; }
	}
	#endregion
	
	#region public
	/// <summary>
	/// クラス名取得
	/// </summary>
	public string GetClassName()
	{
		MasterWeeklyChallengeClassData master = new MasterWeeklyChallengeClassData(NoClass);
		return master.ClassName;
	}

	/// <summary>
	/// リミットまでの時間を取得
	/// </summary>
	public string GetForLimitTime(bool argUpdate = false)
	{
		if(argUpdate)	UpdateForLimitTime();
		return for_limit_time;
	}

	/// <summary>
	/// ネクストポイント取得
	/// </summary>
	public string GetDialogNextPoint()
	{
		string str = NextPoint.ToString("0");
		// A next threshold of -1 is shown as "---" instead of a number.
		if(NextPoint == -1)	str = "---";
		return str;
	}

	/// <summary>
	/// ラベルで使用する文字を作成する
	/// </summary>
	public string GetNextPointStr()
	{
		// For example, 30 points toward 100 gives "( 30 / 100 )".
		string str = "( " + Point.ToString("0") + " / " + NextPoint.ToString("0") + " )";
		if(NextPoint == -1)	str = "最高クラスです！";
		return str;
	}

	/// <summary>
	/// Taskで使うLongを作成
	/// </summary>
	private long CreateLongTime(int d, int h, int m, int s)
	{
		long date = 0;
		// Converts to milliseconds; for example, (1, 2, 3, 4) gives 86,400,000 + 7,200,000 +
		// 180,000 + 4,000 = 93,784,000.
		date += d * 24 * 60 * 60 * 1000;
		date += h * 60 * 60 * 1000;
		date += m * 60 * 1000;
		date += s * 1000;
		return date;
	}

	/// <summary>
	/// リミットまでの時間を更新
	/// </summary>
	public void UpdateForLimitTime()
	{
		long adjust = 0;
		
		string forLimitDate	= DateUtility.GetStringTimeFromLong(LimitDate + adjust, DateUtility.DATE_FORMAT_TYPE.J_YMDHM_CORON);
		// The interval from now is negated and divided by 1000, so a deadline still ahead gives
		// positive whole seconds.
		long diff = -1 * (long)DateUtility.GetIntervalFromNow((LimitDate + adjust)) / 1000;
		if(diff > 0)
		{
			string digit = "秒";
			// Each step up divides with truncation: 90,000 seconds becomes 1,500 minutes, then 25
			// hours, then "1日"; 59 seconds stays "59秒".
			if(diff >= 60)
			{
				diff = diff / 60;
				digit = "分";
				if(diff >= 60)
				{
					diff = diff / 60;
					digit = "時間";
					if(diff >= 24)
					{
						diff = diff / 24;
						digit = "日";
					}
				}
			}
			for_limit_time = diff.ToString("0") + digit;
		}
		else
		{
			// At or past the deadline the text is "--".
			for_limit_time = "--";
		}
	}
	#endregion	
}
