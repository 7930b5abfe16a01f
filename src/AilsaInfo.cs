/*
 * Clerk info whose isLocked setter also sets mood.locker to true, whatever value is assigned.
 */
using UnityEngine;

public class AilsaInfo : ClerkInfo
{
    public AilsaInfo(JsonValue json)
        : base(json)
    { 
    }

    public override bool isLocked
    {
        get { return base.isLocked; }
        set
        {
            base.isLocked = value;
            mood.locker = true;
        }
    }
}
