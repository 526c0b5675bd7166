/// <summary>
/// Singleton saturating ulong operator: Add stops at MaxValue and Sub stops at zero.
/// </summary>
public class ClampULongOperator : INumericOperator<ulong>
{
	private const ulong MinValue = ulong.MinValue;
	private const ulong MaxValue = ulong.MaxValue;

	private ClampULongOperator()
	{
	}

	public static readonly INumericOperator<ulong> Instance = new ClampULongOperator();

	public ulong Add(ulong a, ulong b)
	{
		// 加算しない場合はそのまま渡す
		if (b == 0) {
			return a;
		}

		// 正数を足した時に最大値を超える場合は最大値を返す
		ulong max = MaxValue - b;
		// b is nonzero here, so MaxValue - b never wraps; a = MaxValue - 1 plus 5 gives max
		// MaxValue - 5 <= a, returning MaxValue.
		if (max <= a) {
			return MaxValue;
		}

		return a + b;
	}

	public ulong Sub(ulong a, ulong b)
	{
		// Results below zero become 0, e.g. 3 - 5 returns 0.
		if (a >= b) {
			return a - b;
		} else {
			return MinValue;
		}
	}
}
