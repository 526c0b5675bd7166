/*
 * Converts between DateTime and Unix time in milliseconds and formats such values for display.
 * Every public method takes or returns milliseconds since the epoch. Conversions go through UTC
 * and come back as local time. The relative-time, interval and range checks all compare against
 * the current clock as converted by convLocalTimeToUnixUtcTime, so they share its truncation to
 * whole milliseconds.
 */
using UnityEngine;
using System;

public class DateUtility
{
    /// <summary>
    /// 日付書式のタイプ
    /// </summary>
    public enum DATE_FORMAT_TYPE
    {
        J_MDHM,				// 4月21日 12時05分
        J_YMD,				// 2015年6月12日
        J_MD,				// 3月29日
        J_YMDH,				// 2015年1月10日 02時
        J_MDH,				// 12月10日 03時
        J_MDHM_CORON,		// 12月10日 3:10
        J_YMDHM_CORON		// 2015年7月9日 3:10
    };

    //UNIXエポック
    private static readonly DateTime _dateUnixEpoch =
               new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// ローカル日付をUNIX時刻に変換
    /// </summary>
    public static long convLocalTimeToUnixUtcTime(DateTime dt)
    {
        dt = dt.ToUniversalTime();
        // Converting to UTC first makes the subtraction from the UTC epoch meaningful;
        // ToUniversalTime leaves a DateTime already marked Utc unchanged. The cast drops any
        // fraction of a millisecond.
        return (long)(dt.Subtract(_dateUnixEpoch).TotalSeconds * 1000);
    }

    /// <summary>
    /// UNIX時刻をローカル日付に変換
    /// </summary>
    public static DateTime convUnixUtcTimeToLocalTime(long unixTime)
    {
        // Dividing by 1000d keeps the millisecond remainder as a fractional second, so 1500
        // becomes 1.5 seconds instead of 1.
        return _dateUnixEpoch.AddSeconds(unixTime / 1000d).ToLocalTime();
    }

    /// <summary>
    /// 日付から何前かを表す文字列を返します
    /// </summary>
    /// <param name="date">UNIX時間を指定</param>
    /// <returns>" x分前"のような文字列</returns>
    public static string GetTermName(long date)
    {
        long _term = GetIntervalFromNow(date);
        // The interval arrives in milliseconds; whole seconds are enough for the buckets below.
        _term /= 1000;

        // 1分未満
        if (_term < 60)
        {
            // This also covers timestamps in the future, whose negative interval is below 60.
            return "1分前";
        }
        // １時間未満
        if (_term < 60 * 60)
        {
            // Integer division rounds down, so 150 seconds gives 2分前.
            return string.Empty + _term / 60 + "分前";
        }
        // 1日未満
        if (_term < 24 * 60 * 60)
        {
            return string.Empty + _term / (60 * 60) + "時間前";
        }
        // 1ヵ月未満
        if (_term < 24 * 60 * 60 * 30)
        {
            // The month bucket is a flat 30 days, i.e. 2,592,000 seconds.
            return string.Empty + _term / (24 * 60 * 60) + "日前";
        }

        return "1ヵ月以上前";
    }

    /// <summary>
    /// 現在時刻との差を返します
    /// </summary>
    /// <param name="date">UNIX時間を指定</param>
    public static long GetIntervalFromNow(long date)
    {
        // Positive when date lies in the past, negative when it lies in the future.
        return convLocalTimeToUnixUtcTime(System.DateTime.Now) - date;
    }

    /// <summary>
    /// 時刻表記の日付に変換
    /// </summary>
    /// <param name="date">Date.</param>
    public static string GetStringTimeFromLong(long date, DATE_FORMAT_TYPE type)
    {
        System.DateTime dt = convUnixUtcTimeToLocalTime(date);
        string format = string.Empty;
        // A type with no case leaves format empty, and DateTime.ToString with an empty format uses
        // the general date and time pattern.
        switch (type)
        {
            case DATE_FORMAT_TYPE.J_MDHM:
                format = "M月d日 H時m分";
                break;
            case DATE_FORMAT_TYPE.J_YMD:
                format = "yyyy年M月d日";
                break;
            case DATE_FORMAT_TYPE.J_MD:
                format = "M月d日";
                break;
            case DATE_FORMAT_TYPE.J_YMDH:
                format = "yyyy年M月d日 H時";
                break;
            case DATE_FORMAT_TYPE.J_MDH:
                format = "M月d日 H時";
                break;
            case DATE_FORMAT_TYPE.J_MDHM_CORON:
                // H:mm pads minutes to two digits but not hours, giving 3:05 rather than 03:05.
                format = "M月d日 H:mm";
                break;
            case DATE_FORMAT_TYPE.J_YMDHM_CORON:
                format = "yyyy年M月d日 H:mm";
                break;
        }

        return dt.ToString(format);
    }

    /// <summary>
    /// 指定した日付の間に今日の日時が入っているかを返却する
    /// </summary>
    /// <returns><c>true</c>, if between now was ised, <c>false</c> otherwise.</returns>
    /// <param name="bef">Bef.</param>
    /// <param name="aft">Aft.</param>
    public static bool IsBetweenNow(long bef, long aft)
    {
        long now = convLocalTimeToUnixUtcTime(System.DateTime.Now);
        // Both ends of the range are inclusive.
        return bef <= now && now <= aft;
    }

    public static bool IsSameDayOfWeek(int dow)
    {
        // dow follows System.DayOfWeek numbering, with Sunday as 0, and is compared against the
        // local date.
        return dow == (int)System.DateTime.Now.DayOfWeek;
    }
}
