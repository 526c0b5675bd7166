/// <summary>
/// Log severity levels; being global, this takes precedence over UnityEngine.LogType.
/// </summary>
public enum LogType
{
    Default = 0,
    Warning,
    Error
}
