/// <summary>
/// Generic addition and subtraction for numeric types T.
/// </summary>
public interface INumericOperator<T> {
    T Add(T a, T b); 
    T Sub(T a, T b);
}
