/*
 * Turns an Action into a Unity-style coroutine that yields null between runs, with the runs
 * optionally gated by a predicate or by a change in a polled value.
 */
using System;
using System.Collections;

/// <summary>
/// Actionの便利機能
/// </summary>
public static class ActionDelegate {
	/// <summary>
	/// 空のActionを渡します。
	/// </summary>
	public static readonly Action Empty = () => {};

	/// <summary>
	/// Actionをコルーチン化
	/// </summary>
	public static IEnumerator ToPredicateAction(this Action action)
	{
		// Because this is an iterator, the null check runs on the first MoveNext and not at the
		// call.
		if (action == null)
			throw new ArgumentNullException("action");
		
		while (true) {
			yield return null;
			action();
		}
	}
	
	/// <summary>
	/// actionをpredicateの結果がTrueのときに実行するコルーチンを実行します。
	/// </summary>
	/// <param name="action">predicateの結果がTrueのときに実行する処理</param>
	/// <param name="predicate">actionの実行条件を表すメソッド。省略した場合は条件なしでactionが常時実行される。</param>
	/// <param name="onlyOnce">フレーム調整をする処理を1度だけ行いたい場合はTrueを指定します。</param>
	public static IEnumerator ToPredicateAction(this Action action, Func<bool> predicate, bool onlyOnce = false)
	{
		if (action == null)
			throw new ArgumentNullException("action");
		
		// A null predicate becomes FuncExtension.True, so action runs after every single yield.
		var pred = predicate ?? FuncExtension.True;

		do {
			// The predicate is polled once per yield, so action always waits at least one step
			// even when the predicate is already true.
			do
				yield return null;
			while (!pred());
			action();
		} while(!onlyOnce);
		
		yield return null;
	}
	
	/// <summary>
	/// Tが変わるたびに実行するアクション
	/// </summary>
	/// <param name="action">Tが変わったときに実行する処理</param>
	/// <param name="factory">イベントを実行する基準となる値を持つメソッド</param>
	/// <param name="onlyOnce">フレーム調整をする処理を1度だけ行いたい場合はTrueを指定します。</param>
	public static IEnumerator ToChangeAction<T>(this Action action, Func<T> factory, bool onlyOnce = false) where T : IEquatable<T> {
		if (factory == null)
			throw new ArgumentNullException("factory");
		
		// The first value is read at call time; the predicate is true only on a poll whose value
		// differs from the previous poll, e.g. reads of 1,1,2,2 run action once.
		var value = factory();
		Func<bool> predicate = () => {
			var newValue = factory();
			var result = !newValue.Equals(value);
			value = newValue;
			return result;
		};
		
		return action.ToPredicateAction(predicate, onlyOnce);
	}
}
