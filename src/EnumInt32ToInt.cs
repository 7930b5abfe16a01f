using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Reads an Int32-backed enum as its int value without boxing (other sizes go through Convert).
/// </summary>
public static class EnumInt32ToInt
{
    public static int Convert<TEnum>(TEnum value) where TEnum : struct
    {
        if (Unsafe.SizeOf<TEnum>() == sizeof(int))
        {
            return Unsafe.As<TEnum, int>(ref value);
        }
        return System.Convert.ToInt32(value);
    }
}
