/*
 * Clerk whose energy always reads as maximum energy plus extra energy and ignores writes, and
 * whose mood lock is set to true on every isLocked assignment, even false.
 */
using UnityEngine;

public class ZenJusticeInfo : ClerkInfo {

    public override float energy
    {
        get
        {
            return config.maxEnergy + extraEnergy;
        }
        set { }
    }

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

    public ZenJusticeInfo(JsonValue json) : base(json)
    {

    }
}
