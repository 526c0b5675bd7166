/// <summary>
/// Singleton saturating ushort operator whose Add and Sub work in int and pass the result to
/// DLClamp with ushort's bounds.
/// </summary>
public class ClampUShortOperator : INumericOperator<ushort>
{
	private const ushort MinValue = ushort.MinValue;
	private const ushort MaxValue = ushort.MaxValue;

	private ClampUShortOperator()
	{
	}

	public static readonly INumericOperator<ushort> Instance = new ClampUShortOperator();

	public ushort Add(ushort a, ushort b)
	{
		return Clamp(a + b);
	}

	public ushort Sub(ushort a, ushort b)
	{
		// Sub also goes through int, so 1 - 2 reaches Clamp as -1 instead of wrapping to 65535.
		return Clamp(a - b);
	}

	private ushort Clamp(int value)
	{
		return (ushort)CommonLib.DLClamp(value, MinValue, MaxValue);
	}
}
