/*
 * Loads a set of grid cells from the PathCode JSON config into a lazily created shared instance
 * and answers whether a cell is in that set. Init must run as a coroutine before IsContain; until
 * it does, the set is empty and lookups return false.
 */
using System.Collections;
using System.Collections.Generic;

public class PathCode : IBaseManager
{
    private static PathCode _instance;
    private HashSet<Vector2i> _pathSet = new HashSet<Vector2i>();

    public IEnumerator Init()
    {
        // A non-empty set means an earlier Init already loaded the config, so loading is skipped.
        if (_pathSet.Count != 0)
        {
            yield break;
        }

        JsonValue json = BJUtility.LoadJsonConfig("PathCode");

        for (int i = 0; i < json.GetLength(); i++)
        {
            JsonValue vJson = json.Get(i);
            Vector2i v = new Vector2i(vJson.Get("x").GetInt(), vJson.Get("y").GetInt());
            _pathSet.Add(v);
            // Yields at i = 0, 1000, 2000 and so on, spreading a large config across frames.
            if (i % 1000 == 0)
            {
                yield return 1;
            }
        }
    }

    public void Clear()
    {
    }

    public static PathCode instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PathCode();
            }

            return _instance;
        }
    }

    public static bool IsContain(Vector2i pos)
    {
        return instance._pathSet.Contains(pos);
    }
}
