/// <summary>
/// Singleton saturating int operator: Add checks its bounds before adding, and Sub widens to long.
/// </summary>
public class ClampIntOperator : INumericOperator<int>
{
	private const int MinValue = int.MinValue;
	private const int MaxValue = int.MaxValue;

	private ClampIntOperator()
	{
	}

	public static readonly INumericOperator<int> Instance = new ClampIntOperator();

	public int Add(int a, int b)
	{
		// 加算しない場合はそのまま渡す
		if (b == 0) {
			return a;
		}

		// 正数を足した時に最大値を超える場合は最大値を返す
		if (0 < b) {
			int max = MaxValue - b;
			// For a = int.MaxValue - 1 and b = 5, max is MaxValue - 5 <= a, so MaxValue is
			// returned and the addition never runs.
			if (max <= a) {
				return MaxValue;
			}
		}

		// 負数を足した時に最小値を超える場合は最小値を返す
		if (0 > b) {
			int min = MinValue - b;
			if (a <= min) {
				return MinValue;
			}
		}
		return a + b;
	}

	public int Sub(int a, int b)
	{
		// The long difference cannot overflow, so int.MinValue - 1 reaches DLClamp as -2147483649
		// along with int's bounds.
		return (int)CommonLib.DLClamp((long)a - b, MinValue, MaxValue);
	}
}
