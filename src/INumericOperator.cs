/*
 * Declares a two-operation numeric interface and a factory that hands out one shared saturating
 * implementation for each built-in numeric type. GetInstance compares typeof(T) against ten types
 * and returns the matching singleton cast to INumericOperator<T>. The as-cast succeeds for each
 * matched branch, because each Instance field is declared as the interface for that same type.
 */
using System;

/// <summary>
/// 数値演算を行う機能を持つクラスです。
/// </summary>
public interface INumericOperator<T>
{
	/// <summary>
	/// 加算します。
	/// </summary>
	/// <param name="a">加算される数</param>
	/// <param name="b">加算する数</param>
	T Add(T a, T b);

	/// <summary>
	/// 減算します。
	/// </summary>
	/// <param name="a">被減数</param>
	/// <param name="b">減数</param>
	T Sub(T a, T b);
}

/// <summary>
/// 指定した型でクランプ演算を行う<see cref="INumericOperator{T}"/>を返します。<br />
/// <br />
/// <![CDATA[
/// INumericOperator<int> op = ClampNumericOperator.GetInstance<int>();
/// Debug.Log(op.Add(Int32.MaxValue, 0));     // prints '2147483647'
/// Debug.Log(op.Add(Int32.MaxValue, 1));     // prints '2147483647'
/// Debug.Log(op.Sub(Int32.MinValue, 0));     // prints '-2147483648'
/// Debug.Log(op.Sub(Int32.MinValue, 1));     // prints '-2147483648'
/// 
/// Debug.Log(Int32.MaxValue + 0);            // prints '2147483647'
/// Debug.Log(Int32.MaxValue + 1);            // prints '-2147483648'
/// Debug.Log(Int32.MinValue - 0);            // prints '-2147483648'
/// Debug.Log(Int32.MinValue - 1);            // prints '2147483647'
/// ]]>
/// </summary>
public class ClampNumericOperator
{
	/// <summary>
	/// The private constructor means the class is used only through its static factory.
	/// </summary>
	private ClampNumericOperator()
	{
	}

	public static INumericOperator<T> GetInstance<T>()
	{
		// typeof(T) is compared on every call; e.g. GetInstance<int>() returns
		// ClampIntOperator.Instance, whose Add(int.MaxValue, 1) gives int.MaxValue.
		if (typeof(T) == typeof(System.Int32)) {
			return ClampIntOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.UInt32)) {
			return ClampUIntOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.Int16)) {
			return ClampShortOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.UInt16)) {
			return ClampUShortOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.SByte)) {
			return ClampSByteOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.Byte)) {
			return ClampByteOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.Single)) {
			return ClampFloatOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.Double)) {
			return ClampDoubleOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.Int64)) {
			return ClampLongOperator.Instance as INumericOperator<T>;
		} else if (typeof(T) == typeof(System.UInt64)) {
			return ClampULongOperator.Instance as INumericOperator<T>;
		} else {
			// Any other T, such as decimal or a non-numeric type, gets null, so callers must check
			// the result before use.
			return null;
		}
	}
}
