/// <summary>
/// Gives generic code Add and Sub for a numeric type T. GetInstance selects a singleton operator
/// for one of ten built-in types by typeof(T) comparison, and each operator applies the native + or
/// - for its type. Results follow C# arithmetic with no range check here, so integer results wrap
/// unless the project compiles with overflow checking; unsupported types get null.
/// </summary>
public class NumericOperator
{
    private NumericOperator()
    {
    }

    /// <summary>
    /// 数値演算を行うクラスのインスタンスを取得。
    /// </summary>
    public static INumericOperator<T> GetInstance<T>()
    {
        // Uses the same type-to-singleton dispatch as NumericConverter.GetInstance. For example,
        // GetInstance<float>() yields FloatOperator.Instance, and GetInstance<decimal>() reaches
        // the final null.
        if (typeof(T) == typeof(int))
        {
            return IntOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(uint))
        {
            return UIntOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(short))
        {
            return ShortOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(ushort))
        {
            return UShortOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(sbyte))
        {
            return SByteOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(byte))
        {
            return ByteOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(float))
        {
            return FloatOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(double))
        {
            return DoubleOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(long))
        {
            return LongOperator.Instance as INumericOperator<T>;
        }
        else if (typeof(T) == typeof(ulong))
        {
            return ULongOperator.Instance as INumericOperator<T>;
        }
        return null;
    }
}

public class IntOperator : INumericOperator<int>
{
    private IntOperator()
    {
    }

    /// <summary>
    /// IntOperatorクラスのインスタンスを取得
    /// </summary>
    public static INumericOperator<int> Instance = new IntOperator();

    public int Add(int a, int b)
    {
        // int + int stays int, so the cast has no effect; int.MaxValue + 1 wraps to int.MinValue
        // when unchecked.
        return (int)(a + b);
    }

    public int Sub(int a, int b)
    {
        return (int)(a - b);
    }
}

public class UIntOperator : INumericOperator<uint>
{
    private UIntOperator()
    {
    }

    /// <summary>
    /// UIntOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<uint> Instance = new UIntOperator();

    public uint Add(uint a, uint b)
    {
        // uint arithmetic stays in uint, so Sub(0, 1) wraps to 4294967295 when unchecked.
        return (uint)(a + b);
    }

    public uint Sub(uint a, uint b)
    {
        return (uint)(a - b);
    }
}

public class ShortOperator : INumericOperator<short>
{
    private ShortOperator()
    {
    }

    /// <summary>
    /// ShortOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<short> Instance = new ShortOperator();

    public short Add(short a, short b)
    {
        // short operands are promoted to int and the cast truncates back: Add(30000, 10000)
        // computes 40000, which becomes -25536.
        return (short)(a + b);
    }

    public short Sub(short a, short b)
    {
        return (short)(a - b);
    }
}

public class UShortOperator : INumericOperator<ushort>
{
    private UShortOperator()
    {
    }

    /// <summary>
    /// UShortOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<ushort> Instance = new UShortOperator();

    public ushort Add(ushort a, ushort b)
    {
        return (ushort)(a + b);
    }

    public ushort Sub(ushort a, ushort b)
    {
        // Sub(0, 1) computes int -1, and the cast gives 65535.
        return (ushort)(a - b);
    }
}

public class SByteOperator : INumericOperator<sbyte>
{
    private SByteOperator()
    {
    }

    /// <summary>
    /// SByteOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<sbyte> Instance = new SByteOperator();

    public sbyte Add(sbyte a, sbyte b)
    {
        // Add(100, 100) computes 200, and the cast to sbyte gives -56.
        return (sbyte)(a + b);
    }

    public sbyte Sub(sbyte a, sbyte b)
    {
        return (sbyte)(a - b);
    }
}

public class ByteOperator : INumericOperator<byte>
{
    private ByteOperator()
    {
    }

    /// <summary>
    /// ByteOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<byte> Instance = new ByteOperator();

    public byte Add(byte a, byte b)
    {
        // Add(200, 100) computes 300, and the cast to byte gives 44.
        return (byte)(a + b);
    }

    public byte Sub(byte a, byte b)
    {
        return (byte)(a - b);
    }
}

public class FloatOperator : INumericOperator<float>
{
    private FloatOperator()
    {
    }

    /// <summary>
    /// FloatOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<float> Instance = new FloatOperator();

    public float Add(float a, float b)
    {
        // Floating point does not wrap: overflow gives infinity, so Add(float.MaxValue,
        // float.MaxValue) is positive infinity. The cast only fixes the type.
        return (float)(a + b);
    }

    public float Sub(float a, float b)
    {
        return (float)(a - b);
    }
}

public class DoubleOperator : INumericOperator<double>
{
    private DoubleOperator()
    {
    }

    /// <summary>
    /// DoubleOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<double> Instance = new DoubleOperator();

    public double Add(double a, double b)
    {
        return (double)(a + b);
    }

    public double Sub(double a, double b)
    {
        // Behaves like FloatOperator at double precision.
        return (double)(a - b);
    }
}

public class LongOperator : INumericOperator<long>
{
    private LongOperator()
    {
    }

    /// <summary>
    /// LongOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<long> Instance = new LongOperator();

    public long Add(long a, long b)
    {
        // long does not promote further, so long.MaxValue + 1 wraps to long.MinValue when
        // unchecked.
        return (long)(a + b);
    }

    public long Sub(long a, long b)
    {
        return (long)(a - b);
    }
}

public class ULongOperator : INumericOperator<ulong>
{
    private ULongOperator()
    {
    }

    /// <summary>
    /// ULongOperatorクラスのインスタンスを取得
    /// </summary>
    public static readonly INumericOperator<ulong> Instance = new ULongOperator();

    public ulong Add(ulong a, ulong b)
    {
        return (ulong)(a + b);
    }

    public ulong Sub(ulong a, ulong b)
    {
        // Sub(0, 1) wraps to ulong.MaxValue when unchecked.
        return (ulong)(a - b);
    }
}
