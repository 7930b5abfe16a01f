/*
 * Keeps two dictionaries in step so that each key maps to its value and each value maps back to
 * its key, with no repeats on either side. Add throws ShockException on a repeat, SafeAdd removes
 * the clashing pairs first, and both lookups throw ShockException for unknown keys.
 */
using System.Collections.Generic;

/// <summary>
/// 双向字典，字典的key-value可以互相取到，key与key之间、value与value之间不可重复
/// </summary>
/// <typeparam name="T"></typeparam>
/// <typeparam name="V"></typeparam>
public class BothwayDictionary<T, V>
{
    Dictionary<T, V> _forwardDic = new Dictionary<T, V>();
    Dictionary<V, T> _backwardDic = new Dictionary<V, T>();

    public Dictionary<T, V>.KeyCollection tKeys
    {
        get
        {
            return _forwardDic.Keys;
        }
    }

    public Dictionary<V, T>.KeyCollection vKeys
    {
        get
        {
            return _backwardDic.Keys;
        }
    }

    public void Add(T tkey, V vkey)
    {
        if (_forwardDic.ContainsKey(tkey))
        {
            // Both checks run before anything is added, so a failed Add leaves both dictionaries
            // as they were.
            throw new ShockException("Already exit Tkey \" " + typeof(T).Name + " \"");
        }
        if (_backwardDic.ContainsKey(vkey))
        {
            throw new ShockException("Already exit Vkey \" " + typeof(V).Name + " \"");
        }

        _forwardDic.Add(tkey, vkey);
        _backwardDic.Add(vkey, tkey);
    }

    public void SafeAdd(T tkey, V vkey)
    {
        if (_forwardDic.ContainsKey(tkey) == true)
        {
            // With pairs (a,1) and (b,2), SafeAdd(a,2) removes a↔1, then b↔2, and leaves only a↔2.
            Remove(tkey);
        }
        if (_backwardDic.ContainsKey(vkey) == true)
        {
            Remove(vkey);
        }

        _forwardDic[tkey] = vkey;
        _backwardDic[vkey] = tkey;


    }

    public bool Remove(T tkey)
    {
        if (_forwardDic.ContainsKey(tkey))
        {
            // The reverse entry is removed through the forward value before the forward key goes,
            // so both sides stay paired.
            _backwardDic.Remove(_forwardDic[tkey]);
            _forwardDic.Remove(tkey);
            return true;
        }
        return false;
    }

    public bool Remove(V vkey)
    {
        if (_backwardDic.ContainsKey(vkey))
        {
            _forwardDic.Remove(_backwardDic[vkey]);
            _backwardDic.Remove(vkey);
            return true;
        }
        return false;
    }

    public bool ContainsTKey(T key)
    {
        return _forwardDic.ContainsKey(key);
    }

    public bool ContainsVKey(V key)
    {
        return _backwardDic.ContainsKey(key);
    }

    public void Clear()
    {
        _forwardDic.Clear();
        _backwardDic.Clear();
    }

    public T GetValueByVkey(V key)
    {
        if (!_backwardDic.ContainsKey(key))
        {
            throw new ShockException("Not exit vKey \" " + typeof(V).Name + " \"");
        }
        return _backwardDic[key];
    }

    public V GetValueByTkey(T key)
    {
        if (!_forwardDic.ContainsKey(key))
        {
            throw new ShockException("Not exit tKey \" " + typeof(T).Name + " \"");
        }
        return _forwardDic[key];
    }

}
