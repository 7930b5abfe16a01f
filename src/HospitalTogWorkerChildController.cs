/*
 * Fills one row of the staff change list from a StaffChangeInfo: an icon by clerk type, plus name,
 * level, localized status and change time. Odd sibling indexes show the alternate background.
 */
using UnityEngine;

public class HospitalTogWorkerChildController : MonoBehaviour {
    
    private const string CLEAR = "GY-Cleaner";
    private const string DOCTOR = "GY-doctor";
    private const string NURSE = "GY-nurse";
     public UISprite mIcon;
     public UISprite mBG;
     public UILabel mName;
     public UILabel mLevel;
     public UILabel mState;
     public UILabel mTime;

     public void Refresh(StaffChangeInfo info)
     {
         int index = transform.GetSiblingIndex();
         mBG.enabled = index % 2 == 1;
         switch (info.type_)
         {
             case ClerkType.Doctor: mIcon.spriteName = DOCTOR; break;
             case ClerkType.Nurse: mIcon.spriteName = NURSE; break;
             case ClerkType.Cleaner: mIcon.spriteName = CLEAR; break;
             // Other clerk types keep whatever sprite the row already has.
             default: break;
         }
         mIcon.MakePixelPerfect();
         mName.text = info.name_;
         mLevel.text = info.level_+ string.Empty;
         // The status key is built from the numeric status, so status 2 reads clerk_status_2.
         mState.text = GetText("clerk_status_" + (int)info.status_);
         mTime.text = Timer.GetRecordTimes(info.changeTime_, true, false);
     }

     private string GetText(string Key)
     { 
        return LanguageManager.GetInstance().GetText(Key);
     }
}
