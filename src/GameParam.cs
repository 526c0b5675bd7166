/*
 * Holds shared game constants and small static helpers: the frame rate that per-frame animation
 * steps are built on, rank and difficulty display names, a time-budget check, input position
 * remapping, and score and gauge tuning values.
 */
using UnityEngine;
using ProjectX.Ranking;

public class GameParam
{
	// ゲーム上処理が遅れると問題が出るので、
	// 任意の処理でこれを超えた時は処理を中断する

	public static int TARGET_FRAME_RATE = 10*6;
	public static float START_FREAM = 1f;
	/// <summary>
	/// Budget in seconds (10 ms) that CheckLimitProcessing measures against.
	/// </summary>
	public const float LIMIT_PROCESSING_TIME = 0.01f;

	public static string[] RANK_NAMES = { "d", "c", "b", "a", "s", "ss" };

	public static string[] DIFFICULTY_LEVEL_NAMES = { "None", "Lesson", "Easy", "Normal","Hard","Extra" };

	public static string GetRankName(LiveRank rank)
	{
		switch(rank)
		{
		case LiveRank.D:
		case LiveRank.C:
		case LiveRank.B:
		case LiveRank.A:
		case LiveRank.S:
		case LiveRank.SS:
			// The index is (int)rank - 1, so the rank whose value is 1 gets the first name and
			// value 6 gets the last; LessD shows "---" and any other value shows the failure text.
			return RANK_NAMES[(int)rank-1];
		case LiveRank.LessD:
			return "---";
		default:
			return "失敗";
		}
	}

	/// <summary>
	/// 現在難易度名を取得.
	/// </summary>
	public static string GetDifficultyLevelName(DifficultyLevel level)
	{
		string retLevel = "---";
		try
		{
			// An index outside the six names throws, is caught, and leaves "---" as the result.
			retLevel = DIFFICULTY_LEVEL_NAMES[(int)level];
		}
		catch
		{

		}

		return retLevel;
	}
	
	// 前回チェック時から処理時間を超過したことを判定する
	public static bool CheckLimitProcessing(float time)
	{
		// time must be an earlier realtimeSinceStartup reading; the result turns true once 0.01 s
		// or more has passed since it.
		return (Time.realtimeSinceStartup - time) >= LIMIT_PROCESSING_TIME;
	}

#region 入力系
	// 入力の値をそのまま使ってはいけない
	// その処理で使う関数
	public static int ConvertInputPosition(int index)
	{
		var tmp_index = index;
		// With the maximum at 5, index 5 becomes 0 and 6 becomes 4; any other value, such as 3,
		// passes through unchanged.
		if(tmp_index == INPUT_POSITION_MAX)
		{
			tmp_index = 0;
		}
		else if(tmp_index == INPUT_POSITION_MAX+1)
		{
			tmp_index = 4;
		}
		return tmp_index;
	}
#endregion

#region 点数やゲージ
	public static float TENSION_GAUGE_DEFAULT = 50f;
	public static float TENSION_GAUGE_MAX = 100f;

	public static int BASE_SCORE_VALUE = 100;
	public static float BASE_SCORE_RATE = 0.115f;
	public static float SCORE_NO_MATCH_RATE = 0.8f;

#endregion

	public static float GetRate(float max, float time=1f)
	{
		// Step per frame that covers max in time seconds at 60 fps, e.g. GetRate(1f, 0.2f) = 1/12,
		// reaching 1 in about 12 frames; a time of 0 divides by zero and yields infinity.
		return max/(TARGET_FRAME_RATE*time);
	}

	public static Vector3	EYE_CONTACT_MODE_SCALE	= new Vector3(1.15625f,1.15625f,1f);

	public static int		INPUT_POSITION_MAX		= 5;



	// ズレ幅
	public static float TIMING_OFFSET = 100f;
}
