using System.Collections;
using UnityEngine;

/// <summary>
/// The game's common callback shapes.
/// </summary>
namespace SystemDelegate
{
    public delegate void VoidDelegate();

    public delegate void IntDelegate(int value);

    public delegate void BoolDelegate(bool value);

    public delegate void BytesDelegate(byte[] bytes);

    /// <summary>A network reply handed over as its JSON body.</summary>
    public delegate void NetDelegate(JsonValue json);

    public delegate void GoDelegate(GameObject go);

    public delegate void StringDelegate(string value);

    /// <summary>Called with the server time (SocketNetCommand's time-cheat check).</summary>
    public delegate void FloatDelegate(double value);

    /// <summary>Gives the coroutine to run.</summary>
    public delegate IEnumerator CoDelegate();

    /// <summary>Fills the list item go for data index index.</summary>
    public delegate void InitItemDelegate(GameObject go, int index);

    /// <summary>A test on one item (CopyList leaves out the items it is true for).</summary>
    public delegate bool TFunc<T>(T item);
}
