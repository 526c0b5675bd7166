/// <summary>
/// Parses text into a T, reporting success through the return value.
/// </summary>
public interface INumericConverter<T> {
    bool TryParse(string s, out T result);
}
