/*
 * Holds one user's stamina settings and derives the current stamina and two countdown strings from
 * them. NowStamina, NextStaminaTime, MaxStaminaTime and IsStaminaMax only read what UpdateStamina
 * last stored, so UpdateStamina must run first for their values to be current.
 */
using UnityEngine;

//	ユーザーのパラメータ情報
public class UserParameterData : BaseData
{
	[SerializeField]
	private string		uid;					//	ユーザーＩＤ
	[SerializeField]
	private int				max_stamina;			//	最大スタミナ
	[SerializeField]
	private long		retrieval_stamina_date;	//	スタミナがすべて回復する時刻
	[SerializeField]
	private int				respawn_stamina_date;	//	スタミナを１回復するタイム
	[SerializeField]
	private long		now_stamina;			//	現在のスタミナ
	[SerializeField]
	private string				next_stamina_time;		//	次のスタミナ回復時刻
	[SerializeField]
	private string				max_stamina_time;		//	スタミナ全回復時刻
	
	public UserParameterData()
	{
	}

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}

	public int MaxStamina
	{
		get { return max_stamina; }
		private set { max_stamina = value; }
	}

	public long RetrievalStaminaDate
	{
		get { return retrieval_stamina_date; }
		private set { retrieval_stamina_date = value; }
	}

	public int RespawnStaminaDate
	{
		get { return respawn_stamina_date; }
		private set { respawn_stamina_date = value; }
	}

	/// <summary>
	/// スタミナデータを更新する
	/// </summary>
	public void	UpdateStamina()
	{
		long		lStamina		= max_stamina;
		// The interval is negated and divided by 1000. Only a positive result counts as recovery
		// still pending, and the branch below treats it as seconds through its 60 and 3600
		// divisions.
		long		lDate			= -1 * DateUtility.GetIntervalFromNow( retrieval_stamina_date ) / 1000L;
		if( lDate > 0 )
		{
			// respawn_stamina_date must be non-zero, since integer division by zero throws.
			// Example: max 10, respawn 300 and lDate 700 give 10 - 2 = 8, then the remainder 100
			// takes one more point, leaving 7, "1:40" and "00:11:40".
			lStamina -= (int)(lDate / respawn_stamina_date);
			long		lResDate	= lDate % respawn_stamina_date;
			// An exact multiple leaves no partly recovered point, so a whole interval is shown
			// instead: lDate 600 keeps 8 and shows "5:00".
			if( lResDate == 0) { lResDate = respawn_stamina_date; } else { lStamina --; }
			// Prevents a negative stamina when the remaining time exceeds what max_stamina can
			// cover.
			if( lStamina < 0 ) { lStamina = 0; }
			next_stamina_time	= ( lResDate / 60 ).ToString( "0" ) + ":" + ( lResDate % 60 ).ToString( "00" );
			max_stamina_time	= ( lDate / 3600 ).ToString( "00" ) + ":" + ( ( lDate % 3600 ) / 60 ).ToString( "00" ) + ":" + ( lDate % 60 ).ToString( "00" );
		}
		else
		{
			// At or past full recovery, stamina stays at max_stamina and no next-point countdown
			// is shown.
			next_stamina_time	= string.Empty;
			max_stamina_time	= "00:00:00";
		}
		now_stamina = lStamina;
	}

	/// <summary>
	/// 現在のスタミナを取得する
	/// </summary>
	public long NowStamina
	{
		get { return now_stamina; }
	}

	/// <summary>
	/// 次のスタミナの時刻を取得する
	/// </summary>
	public string NextStaminaTime
	{
		get { return next_stamina_time; }
	}

	/// <summary>
	/// スタミナが全回復する時刻を取得する
	/// </summary>
	public string MaxStaminaTime
	{
		get { return max_stamina_time; }
	}

	/// <summary>
	/// スタミナが全回復かどうかを取得する
	/// </summary>
	public bool	IsStaminaMax()
	{
		return NowStamina == max_stamina;
	}
}
