/*
 * A ClerkInfo whose isLocked setter forwards the value to the base and always sets mood.locker to
 * true.
 */
using UnityEngine;
using QuavaNix;

public class MercyInfo : ClerkInfo
{
    public override bool isLocked
    {
        get
        {
            return base.isLocked;
        }

        set
        {
            base.isLocked = value;
            mood.locker = true;
        }
    }
    public MercyInfo(JsonValue json) : base (json)
    {
    }
}
