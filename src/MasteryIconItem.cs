/*
 * Shows one building's mastery icon in a study-room list, colored when the player's level reaches
 * the building's first unlock level and gray otherwise. An unlocked item passes its toggle turning
 * on to the owning StudyRoomController as a building selection. A locked item disables its toggle
 * and answers clicks only with a tip naming the required level.
 */
using System;
using UnityEngine;
using LitJson;

public class MasteryIconItem : MonoBehaviour
{
    public GameObject grayGo;
    public UISprite grayMasteryIcon;

    public GameObject normalGo;
    public UISprite normalMasteryIcon;
    public GameObject selected;
    public UIToggle toogle;

    bool isFirstSelect = true;


    bool isUnlock;
    BuildingConfig mBuildingInfo;
    StudyRoomController mParent;

    public void Init(BuildingConfig config,StudyRoomController parent)
    {
        mBuildingInfo = config;
        mParent = parent;

        int a = PlayerInfo.GetInstance().GetLevel();
        int b = config.levelConfig[0].unlockLevel;
        // An item is unlocked when the player level is at least the unlock level of the first
        // level entry. For example, level 5 against unlock level 8 stays locked.
        isUnlock = a >= b;
        if (isUnlock)
        {
            EventDelegate.Add(toogle.onChange, new EventDelegate.Callback(OnEventClick));
            toogle.startsActive = false;
        }
        else
        {
            toogle.enabled = false;
        }

        //小图标
        if (isUnlock)
        {
            grayGo.SetActive(false);
            normalGo.SetActive(true);

            normalMasteryIcon.spriteName = config.id.ToString();
            normalMasteryIcon.MakePixelPerfect();
            normalMasteryIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else {
            grayGo.SetActive(true);
            normalGo.SetActive(false);

            grayMasteryIcon.spriteName = config.id.ToString();
            grayMasteryIcon.MakePixelPerfect();
            grayMasteryIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }

        // This listener is set in both states, but only the locked case reacts to it.
        UIEventListener.Get(this.gameObject).onClick = OnClickItem;

    }

    private void OnClickItem(GameObject go)
    {
        if (!isUnlock)
        {
            WeakTip.CreateTip(String.Format(LanguageManager.GetInstance().GetText("upgrade_des"), mBuildingInfo.levelConfig[0].unlockLevel));
        }


    }

    private void OnEventClick()
    {
        // onChange also fires when the toggle turns off, so only the switch to on selects the
        // building.
        if (isUnlock && toogle.value == true)
        {
            mParent.SelectBuild(mBuildingInfo);
        }
    }

}
