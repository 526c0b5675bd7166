/// <summary>
/// Singleton saturating double operator that checks for overflow before adding and routes Sub
/// through Add with b negated.
/// </summary>
public class ClampDoubleOperator : INumericOperator<double>
{
	private const double MinValue = double.MinValue;
	private const double MaxValue = double.MaxValue;

	private ClampDoubleOperator()
	{
	}

	public static readonly INumericOperator<double> Instance = new ClampDoubleOperator();

	public double Add(double a, double b)
	{
		// 足しこみしない場合はそのまま返す
		if (0.0 == b) {
			return a;
		}

		if (0.0 < b) {
			// 正数を足しこむ場合は最大値を超えた時に最大値を返す
			double max = MaxValue - b;
			// For positive b, MaxValue - b cannot overflow, e.g. MaxValue + MaxValue gives max 0,
			// so a >= max returns MaxValue.
			if (max <= a) {
				return MaxValue;
			}
		} else {
			// 負数を足しこむ場合は最小値を超えた時に最小値を返す
			double min = MinValue - b;
			// For negative b, MinValue - b moves toward zero, so this test catches sums that would
			// pass MinValue.
			if (a <= min) {
				return MinValue;
			}
		}
		return a + b;
	}

	public double Sub(double a, double b)
	{
		return Add(a, -b);
	}
}
