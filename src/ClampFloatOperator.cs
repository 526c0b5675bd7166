/// <summary>
/// Singleton saturating float operator that checks for overflow before adding and routes Sub
/// through Add with b negated.
/// </summary>
public class ClampFloatOperator : INumericOperator<float>
{
	private const float MinValue = float.MinValue;
	private const float MaxValue = float.MaxValue;

	private ClampFloatOperator()
	{
	}

	public static readonly INumericOperator<float> Instance = new ClampFloatOperator();

	public float Add(float a, float b)
	{
		// 足しこみしない場合はそのまま返す
		if (0.0f == b) {
			return a;
		}

		if (0.0f < b) {
			// 正数を足しこむ場合は最大値を超えた時に最大値を返す
			float max = MaxValue - b;
			// float.MaxValue + 1 gives max = MaxValue - 1, which rounds back to MaxValue, so a >=
			// max returns MaxValue.
			if (max <= a) {
				return MaxValue;
			}
		} else {
			// 負数を足しこむ場合は最小値を超えた時に最小値を返す
			float min = MinValue - b;
			// For negative b, MinValue - b cannot overflow, so this test catches sums below
			// MinValue.
			if (a <= min) {
				return MinValue;
			}
		}
		return a + b;
	}

	public float Sub(float a, float b)
	{
		return Add(a, -b);
	}
}
