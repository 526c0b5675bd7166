/*
 * Holds three static switches and sends log messages through them. Output passes a message on only
 * when IsEnableUnityLog is true; it then adds a prefix chosen by LogType and hands the text to
 * GUIDebug.Log. GUIDebug.Log drops it again unless IsEnableDebugMenu is true. Default, Warning and
 * Error only fix the LogType.
 */
using UnityEngine;

/// <summary>
/// デバッグ情報
/// </summary>
public class BuildInfo
{
    /// <summary>
    /// Checked by GUIDebug.Log and OnGUI; while false, nothing is stored in or drawn to the log
    /// window.
    /// </summary>
    public static bool IsEnableDebugMenu = false;

    public static bool IsEnableUnityLog = false;

    public static bool IsEnableDebugFunction = false;
}

/// <summary>
/// ログクラス
/// </summary>
public static class DebugLog
{
    /// <summary>
    /// ログ出力
    /// </summary>
    /// <param name="type">ログタイプ</param>
    /// <param name="message">表示文字列</param>
    public static void Output(LogType type, string message)
    {
        // A message reaches the log window only when both this flag and IsEnableDebugMenu are
        // true.
        if (BuildInfo.IsEnableUnityLog !=  true ) return;

        switch (type)
        {
            case LogType.Default:
                // Default messages get no prefix, so "abc" is logged as "abc", while a warning
                // becomes "[Warning]abc".
                GUIDebug.Log(string.Empty + message);
                break;
            case LogType.Warning:
                GUIDebug.Log("[Warning]" + message);
                break;
            case LogType.Error:
                GUIDebug.Log("[Error]"+message);
                break;
            // Any other LogType value is dropped without output.
            default:
                break;
        }
    }
    /// <summary>
    /// 通常ログ
    /// </summary>
    /// <param name="message">表示文字列</param>
    public static void Default(string message)
    {
        DebugLog.Output(LogType.Default, message);
    }
    /// <summary>
    /// 警告レベルログ
    /// </summary>
    /// <param name="message">表示文字列</param>
    public static void Warning(string message)
    {
        DebugLog.Output(LogType.Warning, message);
    }
    /// <summary>
    /// エラーログ
    /// </summary>
    /// <param name="message">表示文字列</param>
    public static void Error(string message)
    {
        DebugLog.Output(LogType.Error, message);
    }
}
