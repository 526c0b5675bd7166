/*
 * Button count and button placement for dialogs; None and Center are 0.
 */
using UnityEngine;

public enum DialogButtonType
{
    None = 0,
    Single, //ボタン1つ
    Double, //ボタン2つ
    Triple, //ボタン3つ
}

public enum DialogButtonPosition
{
    Center = 0,
    Right,
    Left,
}
