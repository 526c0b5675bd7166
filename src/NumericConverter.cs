/// <summary>
/// Gives generic code a string parser for a numeric type T. GetInstance picks the singleton
/// converter for one of ten built-in types by comparing typeof(T), and each converter's TryParse
/// calls the matching framework TryParse. Any other T, such as decimal, yields null, which callers
/// must check before use.
/// </summary>
public class NumericConverter
{
    private NumericConverter()
    {
    }

    /// <summary>
    /// The as cast only turns the matched typed singleton into the generic interface, since T is
    /// then exactly that type. For example, GetInstance&lt;short&gt;() returns
    /// ShortStringConverter.Instance.
    /// </summary>
    public static INumericConverter<T> GetInstance<T>()
    {
        if (typeof(T) == typeof(int))
        {
            return IntStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(uint))
        {
            return UIntStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(short))
        {
            return ShortStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(ushort))
        {
            return UShortStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(sbyte))
        {
            return SByteStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(byte))
        {
            return ByteStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(float))
        {
            return FloatStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(double))
        {
            return DoubleStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(long))
        {
            return LongStringConverter.Instance as INumericConverter<T>;
        }
        else if (typeof(T) == typeof(ulong))
        {
            return ULongStringConverter.Instance as INumericConverter<T>;
        }
        // Reached for every type not listed above.
        return null;
    }
}

/// <summary>
/// A private constructor plus the static Instance makes each converter one shared object. All ten
/// converters follow this shape.
/// </summary>
public class LongStringConverter : INumericConverter<long>
{
    private LongStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<long> Instance = new LongStringConverter();

    /// <summary>
    /// The framework TryParse returns false and sets result to 0 on null, malformed or out-of-range
    /// input, and it parses with the current culture. For example, "9223372036854775808" exceeds
    /// long.MaxValue, so it returns false.
    /// </summary>
    public bool TryParse(string s, out long result)
    {
        return long.TryParse(s, out result);
    }
}

public class ULongStringConverter : INumericConverter<ulong>
{
    private ULongStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<ulong> Instance = new ULongStringConverter();

    public bool TryParse(string s, out ulong result)
    {
        return ulong.TryParse(s, out result);
    }
}

public class IntStringConverter : INumericConverter<int>
{
    private IntStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<int> Instance = new IntStringConverter();

    public bool TryParse(string s, out int result)
    {
        // "1.5" fails for int, because integer parsing allows no decimal point.
        return int.TryParse(s, out result);
    }
}

public class UIntStringConverter : INumericConverter<uint>
{
    private UIntStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<uint> Instance = new UIntStringConverter();

    /// <summary>
    /// "-1" returns false with result 0, since it is below the uint range.
    /// </summary>
    public bool TryParse(string s, out uint result)
    {
        return uint.TryParse(s, out result);
    }
}

public class ShortStringConverter : INumericConverter<short>
{
    private ShortStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<short> Instance = new ShortStringConverter();

    public bool TryParse(string s, out short result)
    {
        return short.TryParse(s, out result);
    }
}

public class UShortStringConverter : INumericConverter<ushort>
{
    private UShortStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<ushort> Instance = new UShortStringConverter();

    public bool TryParse(string s, out ushort result)
    {
        return ushort.TryParse(s, out result);
    }
}

public class SByteStringConverter : INumericConverter<sbyte>
{
    private SByteStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<sbyte> Instance = new SByteStringConverter();

    public bool TryParse(string s, out sbyte result)
    {
        return sbyte.TryParse(s, out result);
    }
}

public class ByteStringConverter : INumericConverter<byte>
{
    private ByteStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<byte> Instance = new ByteStringConverter();

    public bool TryParse(string s, out byte result)
    {
        // "256" returns false, one above byte.MaxValue, while "255" parses.
        return byte.TryParse(s, out result);
    }
}

public class FloatStringConverter : INumericConverter<float>
{
    private FloatStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<float> Instance = new FloatStringConverter();

    /// <summary>
    /// Accepts decimal points and exponents, so "1.5e3" gives 1500. The decimal separator follows
    /// the current culture, so "1.5" can be read differently where a comma is the separator.
    /// </summary>
    public bool TryParse(string s, out float result)
    {
        return float.TryParse(s, out result);
    }
}

public class DoubleStringConverter : INumericConverter<double>
{
    private DoubleStringConverter()
    {
    }

    /// <summary>コンバータのインスタンスを取得します。</summary>
    public static INumericConverter<double> Instance = new DoubleStringConverter();

    public bool TryParse(string s, out double result)
    {
        return double.TryParse(s, out result);
    }
}
