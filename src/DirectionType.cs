/**
 * @brief 方向にまつわる定義を保持したクラス
 */
public enum DirectionType
{
    Right = 0,
    Left,
    Up,
    Down
}
