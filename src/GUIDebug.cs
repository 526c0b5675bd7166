/*
 * Keeps one shared log window. The static Log creates the instance on first use when
 * IsEnableDebugMenu is true and appends text. The static OnGUI must be called from a Unity OnGUI
 * pass to draw the log as a draggable GUI.Window. Text is held under a line cap by dropping the
 * oldest lines. The text size is measured again only after a change, and the view follows new
 * lines only when it was already scrolled to the bottom.
 */
using System;
using UnityEngine;

/// <summary>
/// ログ出力するウインドゥを表示する
/// </summary>
public class GUIDebug
{
    /// <summary>
    /// ログウインドゥID
    /// </summary>
    public const int DEBGU_LOG_WINDOW_ID = 10001;

    /// <summary>
    /// 前回ログを作った時の高さ
    /// </summary>
    private float _fltPreLogHeight = 0;
    /// <summary>
    /// 前回のスクロールの高さ
    /// </summary>
    private float _fltPreScrollMaxY = 0;
    /// <summary>
    /// ログ行数
    /// </summary>
    private int _intLineNum = 0;

    /// <summary>
    /// サイズ更新するかどうか
    /// </summary>
    private bool _blnSizeCange = false;

    /// <summary>
    /// ログスクロールポジション
    /// </summary>
    private Vector2 _vecLogScrollPos = Vector2.zero;

    /// <summary>
    /// ログの上限行数
    /// </summary>
    private int _intLogMaxNum = 200;

    /// <summary>
    /// ログウインドゥ
    /// </summary>
    private Rect _rctLogRect = new Rect(20, Screen.height - 150, 300, 500);

    /// <summary>
    /// ログ文字列
    /// </summary>
    private string _strLog = string.Empty;

    /// <summary>
    /// ログの行数から算出したサイズのキャッシュ
    /// </summary>
    private Vector2 _vecTextAreaSize = Vector2.zero;

    private bool _blnReadOnly = true;

    /// <summary>
    /// Each new instance replaces the shared one, so Log and OnGUI always use the most recently
    /// built instance.
    /// </summary>
    public GUIDebug()
    {
        // singletonのインスタンスを作成
        _Logger = this;
    }

    private static GUIDebug _Logger = null;

    private static System.Object _objSyncLock = new System.Object();

    /// <summary>
    /// ログを出力
    /// </summary>
    public static void Log(string s)
    {
        // While IsEnableDebugMenu is false, messages are discarded and no instance is made.
        if (BuildInfo.IsEnableDebugMenu)
        {
            if (null == _Logger)
            {
                new GUIDebug();
            }
            if (null != _Logger)
            {
                _Logger.LogCommon(s);
            }
        }
    }


    public static void OnGUI()
    {
        if (BuildInfo.IsEnableDebugMenu)
        {
            if (null != _Logger)
            {
                _Logger.__OnGUI();
            }
        }
    }

    public void __OnGUI()
    {
        // Window生成
        _rctLogRect.width = Screen.width - 40;
        // The window is resized to the screen minus margins every frame. GUI.Window returns the
        // position after any drag.
        _rctLogRect.height = Screen.height - 50;
        _rctLogRect = GUI.Window(DEBGU_LOG_WINDOW_ID, _rctLogRect, GUIDebugLog, "Log Window");
    }

    /// <summary>
    /// ログ文字列を追加する
    /// </summary>
    /// <param name="s">文字列</param>
    public void LogCommon(string s)
    {
        // The lock guards _strLog and the line count in LogCommon against concurrent callers.
        lock (_objSyncLock)
        {
            int lineNum = CommonLib.GetStringLineNum(s);
            int nowLine = _intLineNum + lineNum;
            if (nowLine > _intLogMaxNum)
            {
                // With 198 lines stored and a 5-line message, nowLine = 203 > 200, so
                // CommonLib.TrimStringTopLine is asked to drop 3 lines and the count is set to
                // 200.
                CommonLib.TrimStringTopLine(ref _strLog, nowLine - _intLogMaxNum);
                _intLineNum = _intLogMaxNum;
            }
            else
            {
                _intLineNum = nowLine;
            }
            if (_strLog != string.Empty)
            {
                // A separator goes in only between entries, so the first message has no leading
                // line break.
                _strLog += "\r\n";
                _strLog += s;
            }
            else
            {
                _strLog = s;
            }
            // Tells GUIDebugLog to measure the text again on its next frame.
            _blnSizeCange = true;
        }
    }

    /// <summary>
    /// ログのコールバック
    /// </summary>
    public void GUIDebugLog(int windowID)
    {

        // 書き込み可能Button
        var editRect = new Rect();
        editRect.x = 5;
        editRect.y = 5;
        editRect.width = 100;
        editRect.height = 60;
        if (GUI.Button(editRect, _blnReadOnly ? "Edit":"ReadOnly"))
        {
            // Switches between a label and a text area; the button shows the mode that a click
            // will switch to.
            _blnReadOnly = !_blnReadOnly;
        }

        // クリアボタン
        var clearRect = new Rect(110, 5, 100, 60);
        if (GUI.Button(clearRect, "Clear"))
        {
            _strLog = string.Empty;
            _intLineNum = 0;
            _blnSizeCange = true;
        }

        var lastClientSize = _vecTextAreaSize;
        // The whole log is measured only after a change; otherwise the cached size is reused.
        if (_blnSizeCange)
        {
            _blnSizeCange = false;
            var content = new GUIContent();
            content.text = _strLog;
            float min;
            GUI.skin.textArea.CalcMinMaxWidth(content, out min, out lastClientSize.x);
            lastClientSize.y = GUI.skin.textArea.CalcHeight(content, lastClientSize.x);
            _vecTextAreaSize = lastClientSize;
        }

        var lastRect = Vector2.zero;
        lastRect.x = _rctLogRect.width - 5 - 5;
        lastRect.y = _rctLogRect.height - (clearRect.y + clearRect.height + 5) - 5;

        // The content is at least the viewport minus 20 in each direction, so a short log still
        // fills the view.
        lastClientSize.x = System.Math.Max(lastRect.x - 20, lastClientSize.x);
        lastClientSize.y = System.Math.Max(lastRect.y - 20, lastClientSize.y);

        // ログ文字列のスクロールView
        var logRect = new Rect(5, clearRect.y + clearRect.height + 5, lastRect.x, lastRect.y);
        var textRect = new Rect(0, 0, lastClientSize.x, lastClientSize.y);
        _vecLogScrollPos = GUI.BeginScrollView(logRect, _vecLogScrollPos, textRect);
        if (_blnReadOnly)
        {
            GUI.Label(new Rect(0, 0, lastClientSize.x, lastClientSize.y), _strLog);
        }
        else
        {
            // The return value of TextArea is ignored, so edits are not kept in _strLog.
            GUI.TextArea(new Rect(0, 0, lastClientSize.x, lastClientSize.y), _strLog);
        }
        GUI.EndScrollView();
        // 前回最下端ログを表示していたらサイズが大きくなった分最下端にする
        if (_fltPreLogHeight < textRect.height && Mathf.Floor(_fltPreScrollMaxY + 0.5f) <= Mathf.Floor(_vecLogScrollPos.y + 0.5f))
        {
            _vecLogScrollPos.y += textRect.height - _fltPreLogHeight;
        }

        _fltPreLogHeight = textRect.height;
        // Saves the bottom scroll offset for the check on the next frame.
        _fltPreScrollMaxY = Mathf.Abs(textRect.height - logRect.height);

        GUI.DragWindow(new Rect(0, 0, _rctLogRect.width - 5 - 20, _rctLogRect.height - 5 - 20));
    }
}
