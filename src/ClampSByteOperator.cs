/// <summary>
/// Singleton saturating sbyte operator whose Add and Sub work in int and pass the result to DLClamp
/// with sbyte's bounds.
/// </summary>
public class ClampSByteOperator : INumericOperator<sbyte>
{
	private const sbyte MinValue = sbyte.MinValue;
	private const sbyte MaxValue = sbyte.MaxValue;

	private ClampSByteOperator()
	{
	}

	public static readonly INumericOperator<sbyte> Instance = new ClampSByteOperator();

	public sbyte Add(sbyte a, sbyte b)
	{
		// sbyte operands promote to int, so 100 + 100 reaches Clamp as 200 rather than wrapping to
		// -56.
		return Clamp(a + b);
	}

	public sbyte Sub(sbyte a, sbyte b)
	{
		return Clamp(a - b);
	}

	private sbyte Clamp(int value)
	{
		return (sbyte)CommonLib.DLClamp(value, MinValue, MaxValue);
	}
}
