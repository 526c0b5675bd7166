/// <summary>
/// Values are fixed explicitly, so stored or compared numbers stay stable.
/// </summary>
public enum InputType {
    Press = 0, //押した瞬間
    Release = 1, //離した瞬間
    Flick = 2, //フリック
}
