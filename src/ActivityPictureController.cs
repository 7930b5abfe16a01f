/*
 * Draws one half of an event's picture: the sprite is named after the event id, with "-1" appended
 * for the right half, and a language-specific child of offset shows either a percentage or the
 * event's secondary name. Events 1008, 1012, 1013 and 1011 take their number from
 * ActivityManager's effect table; -1 means no number.
 */
#region

using UnityEngine;

#endregion

public class ActivityPictureController : MonoBehaviour
{
    public GameObject offset;

    public void Refresh(ActivityItemInfo info, bool isLeft = true)
    {
        //活动字段
        int evenId = info.eventId;
        int num;
        switch (evenId)
        {
            case 1008:
            case 1012:
            case 1013:
                {
                    var activityEffect = ActivityManager.GetInstance().GetEffect((ActivityEffectType)evenId);
                    // Example: effectValue 1.2 gives 0.2 times 100, truncated to 20 and shown as
                    // "+20%"; an event not currently running gives -1.
                    num = activityEffect == null ? -1 : (int)((activityEffect.effectValue - 1) * 100);
                    break;
                }
            //金币减免后显示优惠提示
            case 1011:
                {
                    var activityEffect = ActivityManager.GetInstance().GetEffect((ActivityEffectType)evenId);
                    if (activityEffect == null)
                    {
                        num = -1;
                        break;
                    }
                    // Converting to decimal rounds the float to seven significant digits before
                    // scaling, so effectValue 0.8 yields 20, shown as "20%" with no plus sign.
                    decimal effect = (decimal)(1 - activityEffect.effectValue);
                    effect *= 100;
                    num = (int)effect;
                    break;
                }
            //没有数字的活动，设为-1
            default:
                num = -1;
                break;
        }
        GetComponent<UISprite>().spriteName = evenId + (isLeft ? string.Empty : "-1");
        bool isEn = LanguageManager.GetInstance().IsEnglish;


        // If no child matches the id and language, the whole offset is hidden and nothing else is
        // set.
        Transform child = offset.transform.Find(evenId + (isEn ? "_en" : "_ch"));
        if (child == null)
        {
            offset.SetActive(false);
            return;
        }
        offset.SetActive(true);
        child.GetComponent<UIToggle>().value = true;
        UILabel content = child.GetComponent<UILabel>();
        if (num != -1)
        {
            content.text = (evenId == 1011 ? string.Empty : "+") + num + "%";
            child.GetChild(0).GetComponent<UILabel>().text = LanguageManager.GetInstance().GetText("activity_sec_name_" + evenId);
        }
        else
        {
            //目前只有-1X那个，先特殊处理
            if (isEn && evenId == 1006)
            {
                return;
            }
            content.text = LanguageManager.GetInstance().GetText("activity_sec_name_" + evenId);
        }
    }
}
