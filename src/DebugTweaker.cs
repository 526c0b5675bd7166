/*
 * Edits one numeric value of type T in a panel. DebugGUINode.CreateTweaker creates it with a copy
 * of the value, bounds and step, and OnWindow calls OnGUI on every frame while the panel is set.
 * CreateTweaker reads the result back through GetValue. OnGUI draws a text field, four step
 * buttons and a slider, and the text field and buttons clamp the value to [min, max].
 */
using UnityEngine;
using System;

/// <summary>
/// ツイーカー基底クラス
/// </summary>
class DebugTweakerBase
{
    /// <summary>
    /// OnWindow keeps the panel through this base, whose OnGUI draws nothing, so it can call OnGUI
    /// without knowing T.
    /// </summary>
    protected string _lblValue;
    protected Type _typValue;
    public DebugTweakerBase(string label,Type valueType)
    {
        _lblValue = label;
        _typValue = valueType;
    }
    public virtual void OnGUI(Rect rect)
    {
    }
}
/// <summary>
/// ノード表示用のツイーカー
/// </summary>
class DebugTweaker<T> : DebugTweakerBase where T : IComparable, IConvertible
{
    private T _value;
    private T _min;
    private T _max;
    private T _step;

    public DebugTweaker(string label, T val, T minValue, T maxValue, T step) : base(label, val.GetType())
    {
        _value = val;
        _min = minValue;
        _max = maxValue;
        _step = step;
    }

    
    public override void OnGUI(Rect rect)
    {
        // 演算
        INumericOperator<T> numericOperator = ClampNumericOperator.GetInstance<T>();
        INumericConverter<T> numericConverter = NumericConverter.GetInstance<T>();

        // The label row uses y = HORIZONTAL_SCROLLBAR_HEIGHT instead of rect.y. The button and
        // slider rows then follow rect, each rect.height + 5 lower.
        var curRect = new Rect(5f, DebugGUINode.HORIZONTAL_SCROLLBAR_HEIGHT, rect.width, rect.height);
        curRect.width = DebugGUINode.LABEL_WIDTH;

        GUI.Label(curRect, _lblValue);

        DebugGUINode.MoveRestRightRect(ref rect, ref curRect, DebugGUINode.ELEMENT_MARGIN, 0f);
        string s = _value.ToString();
        s = GUI.TextField(curRect, s);
        numericConverter.TryParse(s, out _value);

        _value = CommonLib.DLClamp<T>(_value, _min, _max);
        
        rect.y = rect.y + rect.height + 5f;
        curRect.x = rect.x;
        curRect.y = rect.y;
        // Four buttons share the width minus three 2 px gaps; width 390 gives (390 - 6) / 4 = 96
        // each.
        curRect.width = (rect.width - 6f) / 4f;
        // RepeatButton fires on every frame while held, whereas < and > step once per click.
        if (GUI.RepeatButton(curRect, "<<"))
        {
            _value = numericOperator.Sub(_value, _step);
            _value = CommonLib.DLClamp<T>(_value, _min, _max);
        }
        curRect.x += curRect.width + 2f;
        if (GUI.Button(curRect, "<"))
        {
            _value = numericOperator.Sub(_value, _step);
            _value = CommonLib.DLClamp<T>(_value, _min, _max);
        }
        curRect.x += curRect.width + 2f;
        if (GUI.Button(curRect, ">"))
        {
            _value = numericOperator.Add(_value, _step);
            _value = CommonLib.DLClamp<T>(_value, _min, _max);
        }
        curRect.x += curRect.width + 2f;
        if (GUI.RepeatButton(curRect, ">>"))
        {
            _value = numericOperator.Add(_value, _step);
            _value = CommonLib.DLClamp<T>(_value, _min, _max);
        }
        rect.y += rect.height + 5f;
        curRect.x = rect.x;
        curRect.y = rect.y;
        curRect.width = rect.width;
        
        // The slider is read back on every frame, even when untouched. For integral T,
        // Convert.ChangeType rounds the float to the nearest value, so 12.6 gives 13.
        float val = GUI.HorizontalSlider(curRect, _value.ToSingle(null), _min.ToSingle(null), _max.ToSingle(null));
        _value = (T) System.Convert.ChangeType(val, typeof(T));
    }

    public T GetValue()
    {
        return _value;
    }
}
