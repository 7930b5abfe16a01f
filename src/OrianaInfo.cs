/*
 * A ClerkInfo whose energy is always config.maxEnergy plus extraEnergy, with assignments ignored,
 * and whose isLocked setter always sets mood.locker.
 */
using UnityEngine;
using QuavaNix;


public class OrianaInfo : ClerkInfo
{

    public override float energy
    {
        get
        {
            return config.maxEnergy + extraEnergy;
        }

        // The setter is empty, so writes to energy are discarded and reads always return the
        // computed value.
        set
        {
                      
        }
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
    public OrianaInfo( JsonValue json) : base ( json)
    {
      
    }
}
