using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool of spare objects per type: behaviour-tree nodes and pooled HUD objects. GetOrCreateInstance
/// hands out a spare (or a new one) after ResetData with the given arguments; Recycle calls
/// ClearData and keeps the object for the next request; Remove forgets a destroyed one.
/// </summary>
public class PoolManager
{
    private static PoolManager _instance;

    public static PoolManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PoolManager();
            }
            return _instance;
        }
    }

    private readonly Dictionary<Type, Stack<IBaseSoluble>> _pools = new Dictionary<Type, Stack<IBaseSoluble>>();
    private readonly HashSet<IBaseSoluble> _pooled = new HashSet<IBaseSoluble>();
    private GameObject _poolParent;

    /// <summary>Parent that recycled scene objects wait under (made on first use).</summary>
    public GameObject poolParent
    {
        get
        {
            if (_poolParent == null)
            {
                _poolParent = new GameObject("PoolManager");
            }
            return _poolParent;
        }
    }

    public T GetOrCreateInstance<T>() where T : class, ISoluble, new()
    {
        T t = Take<T>() ?? new T();
        t.ResetData();
        return t;
    }

    public T GetOrCreateInstance<T, P>(P p) where T : class, ISoluble<P>, new()
    {
        T t = Take<T>() ?? new T();
        t.ResetData(p);
        return t;
    }

    /// <summary>For objects that must be built by create (scene objects).</summary>
    public T GetOrCreateInstance<T, P>(P p, Func<T> create) where T : class, ISoluble<P>
    {
        T t = Take<T>() ?? create();
        t.ResetData(p);
        return t;
    }

    public T GetOrCreateInstance<T, P, Q>(P p, Q q, Func<T> create) where T : class, ISoluble<P, Q>
    {
        T t = Take<T>() ?? create();
        t.ResetData(p, q);
        return t;
    }

    /// <summary>Clears obj and keeps it for reuse (a second Recycle of the same object does nothing).</summary>
    public void Recycle(IBaseSoluble obj)
    {
        if (obj == null || _pooled.Contains(obj))
        {
            return;
        }
        obj.ClearData();
        Stack<IBaseSoluble> pool;
        if (!_pools.TryGetValue(obj.GetType(), out pool))
        {
            pool = new Stack<IBaseSoluble>();
            _pools[obj.GetType()] = pool;
        }
        pool.Push(obj);
        _pooled.Add(obj);
    }

    /// <summary>Takes obj out of its pool, e.g. when it is destroyed.</summary>
    public void Remove<T>(T obj) where T : class, IBaseSoluble
    {
        Stack<IBaseSoluble> pool;
        if (obj == null || !_pooled.Remove(obj) || !_pools.TryGetValue(obj.GetType(), out pool))
        {
            return;
        }
        List<IBaseSoluble> rest = new List<IBaseSoluble>(pool);
        rest.Remove(obj);
        rest.Reverse();
        _pools[obj.GetType()] = new Stack<IBaseSoluble>(rest);
    }

    private T Take<T>() where T : class
    {
        Stack<IBaseSoluble> pool;
        if (!_pools.TryGetValue(typeof(T), out pool))
        {
            return null;
        }
        while (pool.Count > 0)
        {
            IBaseSoluble obj = pool.Pop();
            _pooled.Remove(obj);
            // A pooled scene object may have been destroyed meanwhile.
            UnityEngine.Object unityObj = obj as UnityEngine.Object;
            if (!ReferenceEquals(unityObj, null) && unityObj == null)
            {
                continue;
            }
            return (T)obj;
        }
        return null;
    }
}
