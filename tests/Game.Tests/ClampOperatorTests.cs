// ClampNumericOperator's operators give the clamped value at both ends, for each type.
using Xunit;

public class ClampOperatorTests
{
	// Add and Sub of (a, b) through ClampNumericOperator, against the expected clamped results.
	static void Check<T>(T a, T b, T sum, T difference)
	{
		// The operator is fetched inside Device.Run, so it comes from that run's own copy of the
		// game's assemblies; each Check fetches it again for its type T.
		INumericOperator<T> op = ClampNumericOperator.GetInstance<T>();
		Assert.Equal(sum, op.Add(a, b));
		Assert.Equal(difference, op.Sub(a, b));
	}

	[Fact]
	public void EachTypeClampsAtBothEnds()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			// At the top end, int.MaxValue + 1 would wrap to int.MinValue, and Add must stay at
			// int.MaxValue instead, while Sub gives the exact int.MaxValue - 1.
			Check<int>(int.MaxValue, 1, int.MaxValue, int.MaxValue - 1);
			// At the bottom end, int.MinValue + (-1) would wrap to int.MaxValue, and Add is
			// expected to hold at int.MinValue.
			Check<int>(int.MinValue, -1, int.MinValue, int.MinValue + 1);
			// Here the clamping moves to Sub: int.MinValue - 1 stays at int.MinValue rather than
			// wrapping, and Add gives the exact int.MinValue + 1.
			Check<int>(int.MinValue, 1, int.MinValue + 1, int.MinValue);
			Check<int>(int.MaxValue, -1, int.MaxValue - 1, int.MaxValue);
			Check<long>(long.MaxValue, 1, long.MaxValue, long.MaxValue - 1);
			Check<long>(long.MinValue, 1, long.MinValue + 1, long.MinValue);
			Check<long>(long.MaxValue, -1, long.MaxValue - 1, long.MaxValue);
			Check<short>(short.MaxValue, 1, short.MaxValue, short.MaxValue - 1);
			Check<short>(short.MinValue, 1, short.MinValue + 1, short.MinValue);
			Check<sbyte>(sbyte.MinValue, -1, sbyte.MinValue, sbyte.MinValue + 1);
			Check<sbyte>(sbyte.MaxValue, -1, sbyte.MaxValue - 1, sbyte.MaxValue);
			Check<uint>(uint.MaxValue, 1, uint.MaxValue, uint.MaxValue - 1);
			// For unsigned types the bottom end is 0: 0 - 1 would wrap to uint.MaxValue, and Sub
			// is expected to stay at 0.
			Check<uint>(0, 1, 1, 0);
			Check<ulong>(ulong.MaxValue, 1, ulong.MaxValue, ulong.MaxValue - 1);
			Check<ulong>(0, 1, 1, 0);
			Check<ushort>(ushort.MaxValue, 1, ushort.MaxValue, ushort.MaxValue - 1);
			Check<ushort>(0, 1, 1, 0);
			Check<byte>(byte.MaxValue, 1, byte.MaxValue, byte.MaxValue - 1);
			Check<byte>(0, 1, 1, 0);
			// For floats the overflow would give infinity rather than wrap: MaxValue + MaxValue is
			// expected back as float.MaxValue, and MaxValue - MaxValue is exactly 0.
			Check<float>(float.MaxValue, float.MaxValue, float.MaxValue, 0f);
			// MinValue + MaxValue is exactly 0, and MinValue - MaxValue, which would be negative
			// infinity, must clamp to float.MinValue.
			Check<float>(float.MinValue, float.MaxValue, 0f, float.MinValue);
			Check<double>(double.MaxValue, double.MaxValue, double.MaxValue, 0.0);
			Check<double>(double.MinValue, double.MaxValue, 0.0, double.MinValue);
		});
	}

	[Fact]
	public void SubtractingTheMinimumClampsOrStaysExact()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			// The true result of 0 - int.MinValue is 2^31, one past int.MaxValue, so Sub clamps to
			// int.MaxValue, while 0 + int.MinValue is exact.
			Check<int>(0, int.MinValue, int.MinValue, int.MaxValue);
			// The true result of -5 - int.MinValue is 2^31 - 5 = int.MaxValue - 4, which fits, so
			// Sub must give it exactly even though -int.MinValue alone would not fit.
			Check<int>(-5, int.MinValue, int.MinValue, int.MaxValue - 4);
			// Adding the minimum to itself clamps at int.MinValue, and subtracting it from itself
			// is exactly 0.
			Check<int>(int.MinValue, int.MinValue, int.MinValue, 0);
			Check<long>(0, long.MinValue, long.MinValue, long.MaxValue);
			Check<long>(-5, long.MinValue, long.MinValue, long.MaxValue - 4);
			Check<long>(long.MinValue, long.MinValue, long.MinValue, 0);
			Check<short>(-5, short.MinValue, short.MinValue, short.MaxValue - 4);
			Check<sbyte>(0, sbyte.MinValue, sbyte.MinValue, sbyte.MaxValue);
		});
	}
}
