using System;

/// <summary>
/// FuncのUtility
/// </summary>
public static class FuncExtension {
	/// <summary>
	/// 引数なしでTrueを返すメソッドです。
	/// </summary>
	public static readonly Func<bool> True = () => true;

	/// <summary>
	/// 引数なしでFalseを返すメソッドです。
	/// </summary>
	public static readonly Func<bool> False = () => false;
	
	/// <summary>
	/// 既定値を返却する空Funcのファクトリ
	/// </summary>
	public static Func<T> GetEmpty<T>() {
		return () => default(T);
	}
	
	/// <summary>
	/// 2つのFuncの結果を結合する
	/// </summary>
	public static Func<T> Marge<T>(this Func<T, T, T> judge, Func<T> a, Func<T> b) {
		// The null checks run when the combined Func is built, not when it is invoked.
		if (a == null)
			throw new ArgumentNullException("a");
		
		if (b == null)
			throw new ArgumentNullException("b");
		
		if (judge == null)
			throw new ArgumentNullException("judge");
		
		// a and b are both always invoked. Or still calls b when a returns true, and And still
		// calls b when a returns false.
		return () => judge(a(), b());
	}
	
	/// <summary>
	/// 論理和
	/// </summary>
	public static Func<bool> Or(this Func<bool> a, Func<bool> b) {
		return Marge((x, y) => x || y, a, b);
	}
	
	/// <summary>
	/// 論理積
	/// </summary>
	public static Func<bool> And(this Func<bool> a, Func<bool> b) {
		return Marge((x, y) => x && y, a, b);
	}
}
