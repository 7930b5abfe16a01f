/*
 * Turns one patient unlock condition into text and a reached flag. The integer type encodes the
 * kind of test; for cure counts and cure rates it also encodes a disease index as its offset from
 * that kind's base value in PatientConditionType. PatientUnlockItem splits the text at a colon
 * across two labels, shows reachObj when the condition is met, and returns true only when there is
 * text to show and the condition is met.
 */
using UnityEngine;

public class PatientUnlockCondition
{
    int type;
    int value;

    public PatientUnlockCondition(JsonValue json)
    {
        type = json.Get("type").GetInt();
        value = json.Get("value").GetInt();
    }

    public string GetConditionDesc(out bool isReach)
    {
        // 人物等级
        if (type == (int)PatientConditionType.PlayerLevel)
        {
            int currrtLevel = PlayerInfo.GetInstance().GetLevel();
            isReach = currrtLevel >= value;
            return string.Format(LanguageManager.GetInstance().GetText("patient_unlock_cond_player_level"), value, currrtLevel);
        }

        // 治愈患者数
        if (type >= (int)PatientConditionType.PatientCure && type < (int)PatientConditionType.CureRate)
        {
            int curentValue = OverviewManager.GetInstance().GetPatientCureCount(type - (int)PatientConditionType.PatientCure);
            isReach = curentValue >= value;
            return string.Format(LanguageManager.GetInstance().GetText("patient_unlock_cond_cure_count"), LanguageManager.GetInstance().GetText("disease_name_" + (type - (int)PatientConditionType.PatientCure)), value, curentValue); 
        }

        // 治愈率
        if (type >= (int)PatientConditionType.CureRate)
        {
            int currentType = type - (int)PatientConditionType.CureRate;
            int curentValue = OverviewManager.GetInstance().GetPatientCureRate(currentType);
            isReach = curentValue >= value;
            return string.Format(LanguageManager.GetInstance().GetText("patient_unlock_cond_cure_rate"), LanguageManager.GetInstance().GetText("disease_name_" + (type - (int)PatientConditionType.CureRate)), value, curentValue);
        }

        // 不显示的条件
        isReach = false;
        return string.Empty;
    }
}

public class PatientUnlockItem : MonoBehaviour {

    public UILabel desc1;
    public UILabel desc2;
    public GameObject reachObj;

    public bool Refresh(PatientUnlockCondition condition)
    {
        bool isConditionReach;
        string desc = condition.GetConditionDesc(out isConditionReach);
        // Set before the empty check, so the marker is also turned off for conditions with no
        // text.
        reachObj.SetActive(isConditionReach);
        if (desc == string.Empty)
        {
            return false;   // 没有条件显示
        }
        else
        {
            // Tries the full-width colon first, then the ASCII one; the colon is put back on the
            // first label, and the text after it goes to the second.
            char symbol = '：';
            string[]  ret = desc.Split(symbol);
            if (ret.Length < 2)
            {
                symbol = ':';
                ret = desc.Split(symbol);
            }
            desc1.text = ret[0] + symbol;
            desc2.text = ret[1];
            return isConditionReach;    // 有条件并且达到了
        }
    }
}
