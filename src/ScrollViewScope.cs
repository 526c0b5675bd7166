/*
 * Lays out IMGUI controls as fixed-height lines in nested scopes held on a static stack. A root
 * scope only sets the area and margins. A nested scope also calls GUI.BeginScrollView and reserves
 * lines for its viewport in the enclosing scope. GetNextLineRect and GetRestRect act on the scope
 * at the top of the stack, so a scope must be open when they are called. Scopes must be disposed
 * in reverse order, usually through using, to keep the stack and the Begin/End scroll calls
 * paired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Viewのスコープを自動で閉じる為のクラス
/// ※using(new ScrollViewScope()){~}という書いたらスコープを閉じる
/// </summary>
public class ScrollViewScope : IDisposable
{
    public const float LINE_HEIGHT = 60f;
    public const float LINE_MARGIN = 5f;
    /// <summary>
    /// LINE_INTERVAL is LINE_HEIGHT plus LINE_MARGIN, the step from one line to the next.
    /// </summary>
    public const float LINE_INTERVAL = 65f;

    /// <summary>
    /// ViewのScopeの為のスタック
    /// </summary>
    private static Stack<ScrollViewScope> _customStack = new Stack<ScrollViewScope>();
    private Vector2 _vecClientSize = Vector2.zero;
    private float _fltLeftMargin;
    private float _fltRightMargin;
    private float _fltTopMargin;
    private float _fltBottomMargin;
    private int _intLine;

    private bool _blnRoot = false;

    public ScrollViewScope(Vector2 clientSize, float leftMargin, float rightMargin, float topMargin, float bottomMargin)
    {
        _vecClientSize = clientSize;
        _fltLeftMargin = leftMargin;
        _fltRightMargin = rightMargin;
        _fltTopMargin = topMargin;
        _fltBottomMargin = bottomMargin;

        _intLine = 0;
        // A root scope opens no scroll view, so Dispose only pops it.
        _blnRoot = true;
        _customStack.Push(this);
    }

    public ScrollViewScope(ref Vector2 scrollPos, Rect position, Vector2 clientSize, float leftMargin, float rightMargin, float topMargin, float bottomMargin)
    {
        _vecClientSize = clientSize;
        _fltLeftMargin = leftMargin;
        _fltRightMargin = rightMargin;
        _fltTopMargin = topMargin;
        _fltBottomMargin = bottomMargin;

        _intLine = 0;
        _blnRoot = false;

        Rect clientClippingRect = new Rect();
        clientClippingRect.x = 0;
        clientClippingRect.y = 0;
        clientClippingRect.width = clientSize.x;
        clientClippingRect.height = clientSize.y;
        scrollPos = GUI.BeginScrollView(position, scrollPos, clientClippingRect, false, false);
        if (0 < _customStack.Count)
        {
            ScrollViewScope parent = _customStack.Peek();
            float skipHeight = position.height + _fltBottomMargin;
            // Reserves whole lines in the parent; a 200-high viewport with a 0 bottom margin takes
            // ceil(200 / 65) = 4 lines.
            parent._intLine += (int)System.Math.Ceiling((double)(skipHeight / LINE_INTERVAL));
        }
        _customStack.Push(this);
    }

    public void Dispose()
    {
        // Closes the scroll view only for a nested scope, matching its BeginScrollView.
        if (_blnRoot == false)
        {
            GUI.EndScrollView();
        }
        _customStack.Pop();
    }

    /// <summary>
    /// NextRectを取得
    /// </summary>
    /// <returns>次の矩形</returns>
    public static Rect GetNextLineRect()
    {
        // Stack.Peek throws InvalidOperationException when no scope is open.
        ScrollViewScope current = _customStack.Peek();
        Rect rect2 = new Rect();
        rect2.x = current._fltLeftMargin;
        rect2.y = current._fltTopMargin + (current._intLine * LINE_INTERVAL);
        // Every line spans the client width minus both side margins, with a floor of 0.
        rect2.width = System.Math.Max((current._vecClientSize.x - current._fltLeftMargin) - current._fltRightMargin, 0f);
        rect2.height = LINE_HEIGHT;

        current._intLine += 1;
        return rect2;
    }

    public static Rect GetRestRect()
    {
        ScrollViewScope current = _customStack.Peek();
        Rect rect = new Rect();
        rect.x = current._fltLeftMargin;
        rect.y = current._fltTopMargin + (current._intLine * LINE_INTERVAL);
        rect.width = System.Math.Max((current._vecClientSize.x - current._fltLeftMargin) - current._fltRightMargin, 0f);
        // Does not advance the line, so the next GetNextLineRect starts at this rectangle's y.
        rect.height = System.Math.Max((current._vecClientSize.y - rect.y) - current._fltBottomMargin, 0f);

        return rect;
    }
}
