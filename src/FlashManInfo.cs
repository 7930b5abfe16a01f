/*
 * A ClerkInfo whose isLocked setter passes the value to the base and also sets mood.locker to
 * true, whatever value is assigned.
 */
using UnityEngine;
using QuavaNix;

public class FlashManInfo : ClerkInfo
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
    public FlashManInfo( JsonValue json) : base (json)
    {
    }
}
