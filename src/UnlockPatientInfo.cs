/*
 * Unlock progress for one patient type, holding an id, a level and a current value, read from JSON
 * or built from an object type with current starting at 1; level and current can be changed later
 * through setters.
 */
using UnityEngine;
using QuavaNix;

public class UnlockPatientInfo {

    public int id { get; private set; }
    public int level { get; private set; }
    public int current { get; private set; }

    public UnlockPatientInfo(JsonValue json)
    {
        id = json.Get("id").GetInt();
        level = json.Get("level").GetInt();
        current = json.Get("current").GetInt();
    }

    public UnlockPatientInfo(QuavaNixObjType type, int level_)
    {
        // The object type's enum value becomes the numeric id.
        id = (int) type;
        level = level_;
        current = 1;
    }

    public void SetLevel(int newLevel)
    {
        level = newLevel;
    }

    public void SetCurrent(int newCurrentLevel)
    {
        current = newCurrentLevel;
    }
}
