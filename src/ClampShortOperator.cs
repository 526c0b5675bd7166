/// <summary>
/// Singleton saturating short operator whose Add and Sub work in int and pass the result to DLClamp
/// with short's bounds.
/// </summary>
public class ClampShortOperator : INumericOperator<short>
{
	private const short MinValue = short.MinValue;
	private const short MaxValue = short.MaxValue;

	private ClampShortOperator()
	{
	}

	public static readonly INumericOperator<short> Instance = new ClampShortOperator();

	public short Add(short a, short b)
	{
		// short operands promote to int, so 30000 + 10000 reaches Clamp as 40000 rather than
		// wrapping.
		return Clamp(a + b);
	}

	public short Sub(short a, short b)
	{
		return Clamp(a - b);
	}

	private short Clamp(int value)
	{
		return (short)CommonLib.DLClamp(value, MinValue, MaxValue);
	}
}
