/// <summary>
/// Singleton saturating uint operator: Add stops at MaxValue and Sub stops at zero.
/// </summary>
public class ClampUIntOperator : INumericOperator<uint>
{
	private const uint MinValue = uint.MinValue;
	private const uint MaxValue = uint.MaxValue;

	private ClampUIntOperator()
	{
	}

	public static readonly INumericOperator<uint> Instance = new ClampUIntOperator();

	public uint Add(uint a, uint b)
	{
		// 加算しない場合はそのまま渡す
		if (b == 0) {
			return a;
		}

		// 正数を足した時に最大値を超える場合は最大値を返す
		uint max = MaxValue - b;
		// b is nonzero here, so MaxValue - b never wraps; a = 4294967290 and b = 10 give max
		// 4294967285 <= a, returning MaxValue.
		if (max <= a) {
			return MaxValue;
		}

		return a + b;
	}

	public uint Sub(uint a, uint b)
	{
		// Results below zero become 0, e.g. 3 - 5 returns 0.
		if (a >= b) {
			return a - b;
		} else {
			return MinValue;
		}
	}
}
