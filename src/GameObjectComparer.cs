/*
 * Equality comparer that treats GameObjects as equal when their Unity instance ids match and
 * hashes them by that id; Default lazily creates one shared instance.
 */
using UnityEngine;
using System.Collections.Generic;



public class GameObjectComparer : IEqualityComparer<GameObject>
{
    private static GameObjectComparer _default;

    public static GameObjectComparer Default
    {
        get
        {
            if (_default == null)
            {
                _default = new GameObjectComparer();
            }
            return _default;
        }
    }

    public bool Equals(GameObject firstObj, GameObject secondObj)
    {
        return firstObj.GetInstanceID() == secondObj.GetInstanceID();
    }

    public int GetHashCode(GameObject firstObj)
    {
        return firstObj.GetInstanceID().GetHashCode();
    }
}
