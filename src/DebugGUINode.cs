/*
 * Builds a tree of debug menu pages drawn with Unity IMGUI. Each node has a name, a parent, a list
 * of children and receiver delegates. The owning DebugMenu keeps the current node through
 * GetCurrent and SetCurrent, and OnWindow draws that node's page: a Back button, an optional
 * tweaker panel, the path label and a nested scroll view. Inside the scroll view the receivers
 * call the Create* methods, and then a button is drawn for each child. Every Create* method takes
 * its row from ScrollViewScope.GetNextLineRect, so it must run inside an open scope. The focus
 * fields record which tweaker or combo box is expanded across frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// デバッグメニュー用ノード
/// </summary>
public class DebugGUINode : IDisposable
{
    /// <summary>
    /// Layout sizes in GUI pixels, shared with DebugTweaker. A value row puts its label in a
    /// LABEL_WIDTH column and the control ELEMENT_MARGIN to its right.
    /// </summary>
    public const float LABEL_WIDTH = 180f;
    public const float VALUE_WIDTH = 80f;
    public const float BUTTON_WIDTH = 20f;
    public const float ELEMENT_MARGIN = 2f;
    /// <summary>
    /// Added to the combo box viewport height in CreateEnumTweaker, and used as the y of
    /// DebugTweaker's label row.
    /// </summary>
    public const float HORIZONTAL_SCROLLBAR_HEIGHT = 75f;
    /// <summary>
    /// OnWindow takes this width off the inner scroll content and off the drag area.
    /// </summary>
    public const float VERTICAL_SCROLLBAR_WIDTH = 75f;

    /// <summary>
    /// イベントレシーバ
    /// </summary>
    public delegate void OnDebugGUIFunc(DebugGUINode node);
    /// <summary>
    /// コマンド発行用関数宣言
    /// </summary>
    public delegate void OnCommand<CommandArgType>(DebugGUINode node, string label, CommandArgType commandId);

    /// <summary>
    /// The kind of inline control that is expanded on this node; NONE means none is.
    /// </summary>
    private enum DebugMenuElementType
    {
        NONE,
        COMBO_BOX,
        TWEAKER
    }

    /// <summary>
    /// Starting value for the combo box viewport rectangle, whose fields are then set one by one.
    /// </summary>
    private readonly Rect EMPTY_RECT = new Rect(0f, 0f, 0f, 0f);
    /// <summary>
    /// オーナメニュー
    /// </summary>
    private DebugMenu _customOwner = null;
    /// <summary>
    /// 名前
    /// </summary>
    private string _strName = string.Empty;
    /// <summary>
    /// 親ノード
    /// </summary>
    private DebugGUINode _customParentNode = null;
    /// <summary>
    /// 下層のノード
    /// </summary>
    private List<DebugGUINode> _lstChildren = null;
    /// <summary>
    /// ウインドゥスクロールポジション
    /// </summary>
    private Vector2 _vecScrollPos = Vector2.zero;
    /// <summary>
    /// イベントレシーバ
    /// </summary>
    private DebugGUINode.OnDebugGUIFunc _delegateReceiver = null;
    /// <summary>
    /// バックキー押下時イベントレシーバ
    /// </summary>
    private DebugGUINode.OnDebugGUIFunc _delegateBackKey = null;
    /// <summary>
    /// バックボタンで閉じる時に自分自身を削除するフラグ
    /// </summary>
    private bool _blnCloseDelete = false;
    /// <summary>
    /// Viewの高さ
    /// </summary>
    private float _fltViewHeight = 0;
    /// <summary>
    /// Backボタン押下時に子ノードをクリアするフラグ
    /// </summary>
    private bool _blnChildClear = false;

    /// <summary>
    /// 現在操作中の要素種別
    /// </summary>
    private DebugMenuElementType _enumFocusElementType = DebugMenuElementType.NONE;

    /// <summary>
    /// Scroll position of the expanded combo box list; it is set when the list opens so that the
    /// current value's row is at the top.
    /// </summary>
    private Vector2 _vecFocusPos = Vector2.zero;

    /// <summary>
    /// Together with _typFocusValue, this picks which Create* call on this node draws its expanded
    /// form.
    /// </summary>
    private string _lblFocusLabel = string.Empty;

    private System.Type _typFocusValue = null;

    /// <summary>
    /// While not null, OnWindow draws this panel above the content. CreateTweaker creates it on
    /// open and clears it on close.
    /// </summary>
    private DebugTweakerBase _customTweaker = null;

    /// <summary>
    /// The constructor links no parent; _CreateChild attaches the node through SetParent.
    /// </summary>
    public DebugGUINode(DebugMenu owner, string name)
    {
        _customOwner = owner;
        _strName = name;
    }

    public string GetName()
    {
        return _strName;
    }

    /// <summary>
    /// Receivers are combined with +=, so each call adds one more, and every added receiver runs on
    /// each frame the page is drawn.
    /// </summary>
    public void SetReceiver(DebugGUINode.OnDebugGUIFunc receiver)
    {
        _delegateReceiver += receiver;
    }

    /// <summary>
    /// A null node is ignored, so the receiver is silently not registered.
    /// </summary>
    public static void SetReceiver(DebugGUINode node, DebugGUINode.OnDebugGUIFunc receiver)
    {
        if (null != node)
        {
            node.SetReceiver(receiver);
        }
    }

    private void SetBackKeyCallBack(DebugGUINode.OnDebugGUIFunc receiver)
    {
        _delegateBackKey += receiver;
    }

    public static void SetBackKeyCallBack(DebugGUINode node, DebugGUINode.OnDebugGUIFunc receiver)
    {
        if (null != node)
        {
            node.SetBackKeyCallBack(receiver);
        }
    }

    /// <summary>
    /// The child shares this node's owner and is appended to the end of _lstChildren, so its button
    /// is drawn last.
    /// </summary>
    private DebugGUINode _CreateChild(string name)
    {
        DebugGUINode node = new DebugGUINode(_customOwner, name);
        node.SetParent(this);
        return node;
    }

    public static DebugGUINode CreateChild(DebugGUINode node, string name)
    {
        return (null != node) ? node._CreateChild(name) : null;
    }

    /// <summary>
    /// Attaches under the node from DebugManager.GetDebugMenuRootNode, and returns null when that
    /// is null.
    /// </summary>
    public static DebugGUINode CreateChild(string name)
    {
        return CreateChild(DebugManager.GetDebugMenuRootNode(), name);
    }

    /// <summary>
    /// Linear search by exact name that returns the first match, or null when the list is null or
    /// nothing matches.
    /// </summary>
    public DebugGUINode FindChild(string name)
    {
        if (null != _lstChildren)
        {
            foreach (DebugGUINode frc in _lstChildren)
            {
                if (frc.GetName() == name)
                {
                    return frc;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 下層ノードをセットする。
    /// </summary>
    /// <param name="node">設定するノードのツリー</param>
    /// <returns>設定した下層ノードのインスタンス</returns>
    public DebugGUINode SetChildNode(DebugGUINode node)
    {
        if (null == node) return null;

        // MemberwiseClone makes a shallow copy. The clone shares the original's _lstChildren list
        // object, delegates, owner and focus fields, so the original's children show under the
        // clone as well, while their parent link still points to the original.
        DebugGUINode root = (DebugGUINode)node.MemberwiseClone();

        if (null != root)
        {
            if (null == _lstChildren)
            {
                _lstChildren = new List<DebugGUINode>();
            }

            if (null != _lstChildren)
            {
                root._customParentNode = this;
                _lstChildren.Add(root);
            }

            // Makes this node current, so the menu shows the page the clone was just added to.
            _customOwner.SetCurrent(this);
        }
        return root;
    }

    /// <summary>
    /// True only if there is at least one child and every child has a non-empty name; for example,
    /// children "A" and "" give false.
    /// </summary>
    public bool IsChildNodeExists()
    {
        if (null == _lstChildren || _lstChildren.Count <= 0) return false;

        foreach (DebugGUINode child in _lstChildren)
        {
            if (string.IsNullOrEmpty(child.GetName()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 下層ノードをクリアする。
    /// </summary>
    public void ClearChildNode()
    {
        // Only unlinks. The children are not disposed, and their parent links and receivers stay
        // set.
        if (null != _lstChildren)
        {
            _lstChildren.Clear();
            _lstChildren = null;
        }

        // Also empties the parent's whole child list, so this node and all of its siblings vanish
        // from the parent's page.
        if (null != _customParentNode && null != _customParentNode._lstChildren)
        {
            _customParentNode._lstChildren.Clear();
            _customParentNode._lstChildren = null;
        }
    }

    /// <summary>
    /// 現在操作中のノードかどうか。
    /// </summary>
    public bool IsFocus()
    {
        // Compares by reference with the owner's current node. After Dispose the owner is null, so
        // the result is false.
        if (null == _customOwner) return false;

        return (_customOwner.GetCurrent() == this);
    }

    public void Dispose()
    {
        // Order matters. Descendants are stripped first, then focus moves to the parent while
        // _customParentNode is still set, and only then does SetParent(null) remove this node from
        // the parent's list.
        DeleteAllChildren();

        if (IsFocus())
        {
            _customOwner.SetCurrent(_customParentNode);
        }

        SetParent(null);

        _delegateReceiver = null;
        _strName = string.Empty;
        _customOwner = null;
    }
    /// <summary>
    /// 子供を全て削除する。
    /// </summary>
    public void DeleteAllChildren()
    {
        // Recursion is depth first. If a grandchild was current, the recursive call makes the
        // child current, and the check below then moves focus up to this node; any focused
        // descendant therefore ends with this node current.
        if (null == _lstChildren) return;

        foreach (DebugGUINode child in _lstChildren)
        {
            child.DeleteAllChildren();

            if (child.IsFocus())
            {
                _customOwner.SetCurrent(this);
            }

            // Fields are cleared directly instead of through SetParent, because SetParent would
            // remove the child from _lstChildren while this foreach is still walking that list.
            child._customParentNode = null;
            child._delegateReceiver = null;
            child._strName = string.Empty;
            child._customOwner = null;
        }

        if (null != _lstChildren)
        {
            _lstChildren.Clear();
            _lstChildren = null;
        }
    }

    /// <summary>
    /// Builds a slash-separated path from the root down; a root "Root" with a child "Sound" gives
    /// "/Root/Sound".
    /// </summary>
    public string GetPath()
    {
        string path = string.Empty;
        ConnetctPath(ref path);
        return path;
    }

    /// <summary>
    /// ノードのパスを取得する。
    /// </summary>
    /// <param name="path">つなげて行くパス</param>
    private void ConnetctPath(ref string path)
    {
        // The parent's part is appended first, so ancestors come before this node's name.
        if (null != _customParentNode)
        {
            _customParentNode.ConnetctPath(ref path);
        }

        path = path + '/';
        path = path + _strName;
    }
    /// <summary>
    /// ラベルを作る
    /// </summary>
    private void Label(Rect rect, string label)
    {
        // The owner decides the style. The text field's return value is thrown away, so the shown
        // text is reset to label on every frame.
        if (_customOwner.IsLabelReadOnly())
        {
            GUI.Label(rect, label);
        }
        else
        {
            GUI.TextField(rect, label);
        }
    }
    /// <summary>
    /// ラベルを作る
    /// </summary>
    public void CreateLabel(string label)
    {
        // Takes one full-width line of the current ScrollViewScope.
        var rect = ScrollViewScope.GetNextLineRect();

        Label(rect, label);
    }

    public void CreateReadOnlyValue(string label, object val)
    {
        // val must not be null, because ToString is called on it below.
        var rect = ScrollViewScope.GetNextLineRect();
        var valRect = rect;

        valRect.width = LABEL_WIDTH;
        Label(valRect, label);

        // On a 300-wide line, the label keeps x 0 and width 180, and the value goes to x = 0 + 180
        // + 2 = 182 with width 300 - 182 = 118.
        MoveRestRightRect(ref rect, ref valRect, ELEMENT_MARGIN, 0);

        Label(valRect, val.ToString());
    }

    /// <summary>
    /// コマンド発行用ラベルを作る
    /// </summary>
    public bool CreateCommandLabel<CommandArgType>(string label, CommandArgType commandId, OnCommand<CommandArgType> func = null)
    {
        // True only on the click frame, and only after func, if given, has run.
        var rect = ScrollViewScope.GetNextLineRect();
        bool res = false;
        if (GUI.Button(rect, label))
        {
            if (null != func) func(this, label, commandId);
            res = true;
        }
        return res;
    }
    /// <summary>
    /// 中継専用のノードを作る。
    /// 
    /// </summary>
    /// <typeparam name="CommandArgType">コマンド引数型</typeparam>
    /// <param name="label">ノードのラベル</param>
    /// <param name="commandId">コマンド引数</param>
    /// <param name="func">コマンド発行時のコールバック受信関数</param>
    /// <param name="receiver">ノードが作られた時のコールバック受信関数</param>
    public void CreateNodeProxy<CommandArgType>(string label, CommandArgType commandId, OnCommand<CommandArgType> func, OnDebugGUIFunc receiver)
    {
        // By default, pressing Back disposes the child, and the child list is not cleared.
        CreateNodeProxy<CommandArgType>(label, commandId, func, receiver, true, false);
    }

    public void CreateNodeProxy<CommandArgType>(string label, CommandArgType commandId, OnCommand<CommandArgType> func, OnDebugGUIFunc receiver, bool isDelete, bool isClear)
    {
        var rect = ScrollViewScope.GetNextLineRect();

        if (GUI.Button(rect, label))
        {
            // A new child is made on each click. With isDelete false, repeated clicks leave
            // several children with the same name.
            DebugGUINode node = CreateChild(this, label);
            node.SetReceiver(receiver);
            node._blnCloseDelete = isDelete;
            node._blnChildClear = isClear;

            // The page switches only when this node is the one shown. func then gets the new
            // child, not this node.
            if (IsFocus())
            {
                _customOwner.SetCurrent(node);
            }

            if (null != func)
            {
                func(node, label, commandId);
            }
        }
    }
    /// <summary>
    /// T型で数値を調整する。
    /// </summary>
    /// <typeparam name="T">数値型</typeparam>
    /// <param name="label">ラベル表示値</param>
    /// <param name="val">値</param>
    /// <param name="minValue">最小値</param>
    /// <param name="maxValue">最大値</param>
    /// <param name="step">ステップ値</param>
    /// <returns>valに変更があったかどうか</returns>
    public bool CreateTweaker<T>(string label, ref T val, T minValue, T maxValue, T step) where T : struct, IComparable, IFormattable, IConvertible, IComparable<T>, IEquatable<T>
    {
        // Has two states per label. Collapsed, the value is a button. Clicking it creates a
        // DebugTweaker from a copy of val and resizes the owner window. While expanded, val is
        // replaced each frame by the tweaker's value. Clicking the button again collapses the
        // control and resizes the window back.
        T prevVal = val;
        var valRect = ScrollViewScope.GetNextLineRect();

        var rect = valRect;
        rect.width = LABEL_WIDTH;

        Label(rect, label);

        MoveRestRightRect(ref valRect, ref rect, ELEMENT_MARGIN, 0);
        // The expansion is matched by label and runtime type, not by call order.
        if (_enumFocusElementType == DebugMenuElementType.TWEAKER &&
            _lblFocusLabel == label &&
            _typFocusValue == val.GetType())
        {
            // If the cast fails, the tweaker is dropped and val keeps the caller's value.
            var tweaker = _customTweaker as DebugTweaker<T>;
            if (null != tweaker)
            {
                val = tweaker.GetValue();
            }
            else
            {
                _customTweaker = null;
            }

            if (GUI.Button(rect, val.ToString()))
            {
                _enumFocusElementType = DebugMenuElementType.NONE;
                _lblFocusLabel = string.Empty;
                _typFocusValue = null;
                _vecFocusPos = Vector2.zero;
                // Clearing _customTweaker makes OnWindow stop drawing the panel and return the
                // content to its usual top margin.
                Rect position = new Rect(0f, 0f, 400f, Screen.height - 50f);
                _customOwner.SetWindowRect(ref position);
                _customTweaker = null;
            }
        }
        else
        {
            if (GUI.Button(rect, val.ToString()))
            {
                _enumFocusElementType = DebugMenuElementType.TWEAKER;
                _lblFocusLabel = label;
                _typFocusValue = val.GetType();
                _vecFocusPos = Vector2.zero;
                Rect position = new Rect(0f, 0f, 400f, Screen.height + 195f);
                _customOwner.SetWindowRect(ref position);
                // From the next frame on, edits flow back to the caller only through the expanded
                // branch above.
                _customTweaker = new DebugTweaker<T>(label, val, minValue, maxValue, step);
            }
        }

        // Uses IEquatable equality, so it reports a change only on frames where the tweaker moved
        // the value.
        return (val.Equals(prevVal)) ? false : true;
    }

    /// <summary>
    /// T型で値を入力する
    /// </summary>
    /// <typeparam name="Type">T型</typeparam>
    /// <param name="label">ラベル</param>
    /// <param name="val">値</param>
    /// <returns>val値に変更があったかどうか</returns>
    public bool CreateEdit<Type>(string label, ref Type val) where Type : IConvertible, IComparable
    {
        // On each frame, val is shown as text, and the edited text is converted back with
        // Convert.ChangeType. Any exception leaves val as it was. Text that does not convert, such
        // as "12a" for int, is therefore replaced on the next frame, because the field is filled
        // again from val.
        Type prevVal = val;
        var valueRect = ScrollViewScope.GetNextLineRect();

        var rect = valueRect;
        rect.width = LABEL_WIDTH;

        Label(rect, label);
        string ret = string.Empty;
        ret = val.ToString();


        MoveRestRightRect(ref valueRect, ref rect, ELEMENT_MARGIN, 0);
        ret = GUI.TextField(rect, ret);

        // 値の書き込み
        try
        {
            val = (Type)System.Convert.ChangeType(ret, typeof(Type));
        }
        catch (System.InvalidCastException)
        {
            // 何もしない
        }
        catch (System.FormatException)
        {
            // 何もしない
        }
        catch (System.OverflowException)
        {
            // 何もしない
        }
        catch (ArgumentNullException)
        {
            // 何もしない
        }
        catch
        {
            // 何もしない
        }

        // The change test uses CompareTo, so a value that compares equal counts as unchanged.
        return prevVal.CompareTo(val) == 0 ? false : true;
    }
    /// <summary>
    /// bool型値を調整する。
    /// </summary>
    /// <param name="label">ラベル</param>
    /// <param name="val">値</param>
    /// <returns>変更有無</returns>
    public bool CreateTweaker(string label, ref bool val)
    {
        // The value button has a fixed VALUE_WIDTH instead of taking the rest of the line. The
        // method returns true on the click frame, with val already flipped.
        var rect = ScrollViewScope.GetNextLineRect();

        var labelRect = rect;
        labelRect.width = LABEL_WIDTH;

        Label(labelRect, label);


        // With the label at x 0 and width 180, the button moves to x = 0 + 180 + 2 = 182 with
        // width 80.
        MoveRightRect(ref rect, ref labelRect, VALUE_WIDTH, ELEMENT_MARGIN);

        if (GUI.Button(labelRect, val.ToString()))
        {
            val = !val;
            return true;
        }
        return false;
    }
   
    /// <summary>
    /// 列挙型値を調整する。
    /// </summary>
    /// <typeparam name="Type">調整する列挙型</typeparam>
    /// <param name="label">ラベル</param>
    /// <param name="val">値</param>
    /// <returns>変更有無</returns>
    public bool CreateEnumTweaker<Type>(string label, ref Type val) where Type : IComparable, IFormattable, IConvertible
    {

        // Returns before taking a line, so no row is used for a null value.
        if(val == null)  return false;

        Type prevVal = val;
        var valueRect = ScrollViewScope.GetNextLineRect();

        // Expanded state: the label is followed by a scrolling list of every name in the enum.
        if (_enumFocusElementType == DebugMenuElementType.COMBO_BOX && _lblFocusLabel == label && _typFocusValue == val.GetType())
        {
            var rect = valueRect;
            rect.width = LABEL_WIDTH;

            Label(rect, label);
            MoveRestRightRect(ref valueRect, ref rect, ELEMENT_MARGIN, 0);
            string[] names = null;
            try
            {
                names = System.Enum.GetNames(val.GetType());
            }
            catch (System.ArgumentException)
            {
                // A non-enum Type shows a message in place of the list and reports no change.
                GUI.TextField(rect, "この型は列挙型ではありません");
                return false;
            }
            // At most four rows are visible. For example, 10 names give a viewport 4 * 65 + 75 =
            // 335 high over content 10 * 65 = 650 high.
            int len = Math.Min(4, names.Length);
            Rect position = EMPTY_RECT;
            Vector2 clientSize = Vector2.zero;
            position.x = rect.x;
            position.y = rect.y;
            position.width = rect.width;
            position.height = len * ScrollViewScope.LINE_INTERVAL + HORIZONTAL_SCROLLBAR_HEIGHT;
            clientSize.x = rect.width;
            clientSize.y = (names.Length) * ScrollViewScope.LINE_INTERVAL;
            // The list starts on the same row as the value. Opening the nested scope also reserves
            // ceil(335 / 65) = 6 more lines in the enclosing scope for it.
            using (new ScrollViewScope(ref _vecFocusPos, position, clientSize, 0, 0, 0, 0))
            {
                foreach (string name in names)
                {
                    if (GUI.Button(ScrollViewScope.GetNextLineRect(), name))
                    {
                        // Picking a name sets val and clears the label and type, so the collapsed
                        // button is drawn from the next frame on.
                        val = (Type)System.Enum.Parse(val.GetType(), name);
                        _lblFocusLabel = string.Empty;
                        _typFocusValue = null;
                    }
                }
            }
        }
        else
        {
            var rect = valueRect;
            rect.width = LABEL_WIDTH;

            Label(rect, label);
            MoveRestRightRect(ref valueRect, ref rect, ELEMENT_MARGIN, 0);
            string valstr = val.ToString();
            if (GUI.Button(rect, valstr))
            {
                // Clicking the value opens the list on later frames; in this frame the button is
                // still drawn.
                _enumFocusElementType = DebugMenuElementType.COMBO_BOX;
                _lblFocusLabel = label;
                _typFocusValue = val.GetType();
                _vecFocusPos = Vector2.zero;
                string[] names = null;
                try
                {
                    names = System.Enum.GetNames(val.GetType());
                }
                catch (System.ArgumentException)
                {
                    return false;
                }
                // Scrolls the list so the current name is at the top; the third name gives y = 2 *
                // 65 = 130.
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i] == valstr)
                    {
                        _vecFocusPos.y = i * ScrollViewScope.LINE_INTERVAL;
                        break;
                    }
                }
            }
        }

        // Reports a change on the frame a different name is picked.
        return (prevVal.CompareTo(val) == 0) ? false : true;
    }

    /// <summary>
    /// Color型値を調整する。
    /// </summary>
    /// <param name="label">ラベル文字列</param>
    /// <param name="val">val値</param>
    /// <returns>変更有無</returns>
    public bool CreateTweaker(string label, ref Color val)
    {
        // Each channel is an int tweaker from 0 to 255 with its own label suffix, so each keeps
        // its own focus. Each channel is written back every frame through truncation; r = 0.5
        // gives 127 and is stored as 127 / 255 ≈ 0.498.
        bool sussess = false;
        int intVal = (int)(val.r * 255);
        if (CreateTweaker<int>(label + "_r", ref intVal, 0, 255, 1))
        {
            sussess = true;
        }
        val.r = (float)intVal / 255;

        intVal = (int)(val.g * 255);
        if (CreateTweaker<int>(label + "_g", ref intVal, 0, 255, 1))
        {
            sussess = true;
        }
        val.g = (float)intVal / 255;

        intVal = (int)(val.b * 255);
        if (CreateTweaker<int>(label + "_b", ref intVal, 0, 255, 1))
        {
            sussess = true;
        }
        val.b = (float)intVal / 255;

        intVal = (int)(val.a * 255);
        if (CreateTweaker<int>(label + "_a", ref intVal, 0, 255, 1))
        {
            sussess = true;
        }
        val.a = (float)intVal / 255;

        return sussess;
    }
    /// <summary>
    /// 矩形を右に移動して領域を固定する
    /// </summary>
    /// <param name="totalRect">全体領域</param>
    /// <param name="rect">移動する矩形(引数が現在の矩形、戻り値が次の矩形となる)</param>
    /// <param name="width">幅</param>
    /// <param name="leftMargin">左マージン</param>
    private void MoveRightRect(ref Rect totalRect, ref Rect rect, float width, float leftMargin)
    {
        // Moves rect to start leftMargin past its current right edge, with a fixed width.
        rect.x = rect.x + rect.width + leftMargin;
        rect.width = width;
    }
    /// <summary>
    /// 矩形を右に移動して全領域にする
    /// </summary>
    /// <param name="totalRect">全体領域</param>
    /// <param name="rect">移動する矩形(引数が現在の矩形、戻り値が次の矩形となる)</param>
    /// <param name="leftMargin">左マージン</param>
    /// <param name="rightMargin">右マージン</param>
    public static void MoveRestRightRect(ref Rect totalRect, ref Rect rect, float leftMargin, float rightMargin)
    {
        // Stretches rect to totalRect's right edge minus rightMargin. Width is clamped to 0 when
        // rect already starts past that edge.
        float rightEndPosition = totalRect.x + totalRect.width - rightMargin;
        rect.x = rect.x + rect.width + leftMargin;
        rect.width = Mathf.Max(rightEndPosition - rect.x, 0);
    }
    /// <summary>
    /// ウインドゥを開いたときのコールバック
    /// </summary>
    /// <param name="id">ウインドゥid</param>
    public void OnWindow(int id)
    {
        // Runs for the current node inside the owner's window. The Back button is 50 wide, 60 high
        // and 5 px in from the top-right corner.
        const float BACK_BUTTON_WIDTH = 50;
        const float BACK_BUTTON_HEIGHT = 60;

        Rect backRect = new Rect();
        Rect windowRect = _customOwner.GetWindowRect();

        backRect.x = windowRect.width - 5 - BACK_BUTTON_WIDTH;
        backRect.y = 5;
        backRect.width = BACK_BUTTON_WIDTH;
        backRect.height = BACK_BUTTON_HEIGHT;

        // Root nodes have no Back button.
        if (null != _customParentNode) 
        {
            if (GUI.Button(backRect, "Back"))
            {
                // Order on Back: the callback runs, focus moves to the parent, and then the node
                // is disposed and/or cleared. If Dispose ran, the parent link is already null, so
                // ClearChildNode leaves the parent's list alone. return skips the rest of this
                // frame.
                if (null != _delegateBackKey)
                {
                    _delegateBackKey(this);
                }
                _customOwner.SetCurrent(_customParentNode);

                if (_blnCloseDelete)
                {
                    Dispose();
                }
                if (_blnChildClear)
                {
                    ClearChildNode();
                }
                return;
            }
        }

        // 65 equals ScrollViewScope.LINE_INTERVAL. With a tweaker panel the content starts at 4 *
        // 65 = 260, below the panel's three rows.
        int skipLinePosition = 65;
        if (null != _customTweaker)
        {
            // The panel starts just under the Back button, at y = 5 + 60 + 5 = 70, and is 60 high;
            // its rows end at y = 260.
            _customTweaker.OnGUI(new Rect(5f, backRect.y + backRect.height + 5f, windowRect.width - 10f, BACK_BUTTON_HEIGHT));
            skipLinePosition = 65 * 4;
        }

        // The root scope opens no scroll view. It only lays out lines over the window size, with
        // the top margin chosen above.
        using (new ScrollViewScope(new Vector2(windowRect.width, windowRect.height), 5f, 5f, skipLinePosition, 5f))
        {
            Label(ScrollViewScope.GetNextLineRect(), GetPath());
            // The rest of the window below the path label becomes the viewport of the inner scroll
            // view.
            var endPosition = ScrollViewScope.GetRestRect();
            var clientSize = Vector2.zero;
            clientSize.x = endPosition.width - VERTICAL_SCROLLBAR_WIDTH;
            // The content height comes from the previous frame, because it is known only after the
            // receivers have drawn.
            clientSize.y = _fltViewHeight;

            using (new ScrollViewScope(ref _vecScrollPos, endPosition, clientSize, 0f, 0f, 0f, 0f))
            {
                // Receivers draw first, so their rows come before the child buttons.
                if (null != _delegateReceiver)
                {
                    _delegateReceiver(this);
                }
                if (null != _lstChildren)
                {
                    foreach (DebugGUINode child in _lstChildren)
                    {
                        var rect = ScrollViewScope.GetNextLineRect();
                        if (GUI.Button(rect, child.GetName()))
                        {
                            // Changing page returns at once. The using blocks still end both
                            // scopes, but DragWindow and the height update are skipped for this
                            // frame.
                            _customOwner.SetCurrent(child);
                            return;
                        }
                    }
                }
                // The y of the next unused line is the content height; after 5 rows it is 5 * 65 =
                // 325.
                _fltViewHeight = ScrollViewScope.GetNextLineRect().y;
            }
        }

        // The right VERTICAL_SCROLLBAR_WIDTH strip is left out of the drag area.
        GUI.DragWindow(new Rect(0f, 0f, windowRect.width - VERTICAL_SCROLLBAR_WIDTH, windowRect.height));
    }
    /// <summary>
    /// 親ノードを切り替える。
    /// </summary>
    /// <param name="parent">親ノード</param>
    private void SetParent(DebugGUINode parent)
    {
        // Leaves the old parent and sets its list to null once the list is empty, then appends
        // this node to the new parent's list, creating the list if needed.
        if (null != _customParentNode && null != _customParentNode._lstChildren)
        {
            _customParentNode._lstChildren.Remove(this);

            if (_customParentNode._lstChildren.Count == 0)
            {
                _customParentNode._lstChildren = null;
            }
        }

        _customParentNode = parent;

        if (null != parent)
        {
            if (null == parent._lstChildren)
            {
                parent._lstChildren = new List<DebugGUINode>();
            }

            if (null != parent._lstChildren)
            {
                parent._lstChildren.Add(this);
            }
        }
    }
}
