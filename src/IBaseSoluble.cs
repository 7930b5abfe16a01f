/*
 * Every soluble type has ClearData, and the ISoluble variants add a ResetData that takes zero to
 * three generic arguments.
 */
using UnityEngine;

public interface IBaseSoluble
{
    void ClearData();
}

public interface ISoluble : IBaseSoluble
{
    void ResetData();
}

/// <summary>
/// Overloading by generic arity lets the one name ISoluble cover ResetData with one, two or three
/// parameters.
/// </summary>
public interface ISoluble<T> : IBaseSoluble
{
    void ResetData(T t);
}

public interface ISoluble<T,V> : IBaseSoluble
{
    void ResetData(T t, V v);
}

public interface ISoluble<T, V, U> : IBaseSoluble
{
    void ResetData(T t, V v, U u);
}
