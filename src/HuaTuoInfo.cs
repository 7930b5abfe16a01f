/*
 * A ClerkInfo whose isLocked setter always sets mood.locker, and whose ability grows with level,
 * scaled by the extra huaTuoSkillValue factor.
 */
using UnityEngine;
using QuavaNix;

public class HuaTuoInfo : ClerkInfo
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
    public HuaTuoInfo(JsonValue json) : base (json)
    {
    }

    public override void AbilityChange()
    {
        // For example, with initAbility 50, level 3, medicalAdditionPerLevel 10 and
        // huaTuoSkillValue 2, the result is 50 + 2*10*2 = 90. Any fraction is truncated to int.
        ability = (int)(config.initAbility + ((level - 1) * GlobalConfig.GetInstance().medicalAdditionPerLevel * GlobalConfig.GetInstance().huaTuoSkillValue));
    }
}
