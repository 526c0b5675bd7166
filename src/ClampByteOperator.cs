/// <summary>
/// Singleton saturating byte operator whose Add and Sub work in int and pass the result to DLClamp
/// with byte's bounds.
/// </summary>
public class ClampByteOperator : INumericOperator<byte>
{
	private const byte MinValue = byte.MinValue;
	private const byte MaxValue = byte.MaxValue;

	private ClampByteOperator()
	{
	}

	public static readonly INumericOperator<byte> Instance = new ClampByteOperator();

	public byte Add(byte a, byte b)
	{
		// Byte operands promote to int, so 200+100 arrives as 300 instead of wrapping to 44.
		return Clamp(a + b);
	}

	public byte Sub(byte a, byte b)
	{
		return Clamp(a - b);
	}

	private byte Clamp(int value)
	{
		return (byte)CommonLib.DLClamp(value, MinValue, MaxValue);
	}
}
