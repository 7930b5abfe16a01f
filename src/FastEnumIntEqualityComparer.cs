/*
 * Compares and hashes enum values through their int value from EnumInt32ToInt, so two values are
 * equal exactly when their ints match.
 */
using System;
using System.Collections.Generic;

struct FastEnumIntEqualityComparer<TEnum> : IEqualityComparer<TEnum> where TEnum : struct {
    private int ToInt(TEnum en)
    {
        return EnumInt32ToInt.Convert(en);
    }

    public bool Equals(TEnum firstEnum, TEnum secondEnum)
    {
        return ToInt(firstEnum) == ToInt(secondEnum);
    }

    public int GetHashCode(TEnum firstEnum)
    {
        return ToInt(firstEnum);
    }
}
