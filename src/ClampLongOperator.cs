/// <summary>
/// Singleton saturating long operator: Add checks its bounds before adding, and Sub widens to
/// decimal.
/// </summary>
public class ClampLongOperator : INumericOperator<long>
{
	private const long MinValue = long.MinValue;
	private const long MaxValue = long.MaxValue;

	private ClampLongOperator()
	{
	}

	public static readonly INumericOperator<long> Instance = new ClampLongOperator();

	public long Add(long a, long b)
	{
		// 加算しない場合はそのまま渡す
		if (b == 0) {
			return a;
		}

		// 正数を足した時に最大値を超える場合は最大値を返す
		if (0 < b) {
			long max = MaxValue - b;
			if (max <= a) {
				return MaxValue;
			}
		}

		// 負数を足した時に最小値を超える場合は最小値を返す
		if (0 > b) {
			// For negative b, MinValue - b moves toward zero and cannot overflow, so a <= min
			// marks a sum below long.MinValue.
			long min = MinValue - b;
			if (a <= min) {
				return MinValue;
			}
		}
		return a + b;
	}

	public long Sub(long a, long b)
	{
		// decimal holds every long difference, e.g. long.MinValue - 1, before it goes to DLClamp
		// with long's bounds.
		return (long)CommonLib.DLClamp((decimal)a - b, MinValue, MaxValue);
	}
}
