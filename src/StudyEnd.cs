/*
 * Shows the result of a clerk's study session: the exp gained, the clerk's portrait, the skill
 * icon, its level and progress toward the next level. Create resolves the studied building and
 * runs Init, which puts the clerk's behavior into a do-nothing state, binds the buttons and
 * computes the display. The good button sends the clerk a building-up message, and the continue
 * button reopens the study room for the same clerk. Both buttons close this panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorTree;
using QuavaNix;

public class StudyEnd : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/panel_StudyEnd";

    public UILabel titleLab;
    public UILabel desLab;

    public GameObject goodBnt;
    public UILabel goodBntLab;

    public GameObject continueBnt;
    public UILabel continueBntLab;

    public UISprite roleSp;
    public UISprite skillIcon;
    public UILabel skillExpLab;
    public UISlider skillSlider;

    public UILabel level;

    ClerkInfo mClerkInfo;
    QuavaNixClerk mQuavaNixClerk;
    BuildingConfig mBuildingConfig;

    public static StudyEnd Create(ClerkInfo clerkInfo, QuavaNixClerk obj)
    {
        GameObject res = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(res, UIManager.GetInstance().GetUIAnchor());
        StudyEnd controller = res.GetComponent<StudyEnd>();
        controller.mClerkInfo = clerkInfo;
        controller.mBuildingConfig = BuildingManager.GetInstance().GetBuildingConfig(clerkInfo.GetStudyBuildId());
        controller.mQuavaNixClerk = obj;
        controller.Init();
        return controller;
    }

    void Init()
    {
        InitFixedInfo();
        BindEvent();
        InitInfo();
    }

    void InitFixedInfo()
    {
        titleLab.text = LanguageManager.GetInstance().GetText("study_end");
        goodBntLab.text = LanguageManager.GetInstance().GetText("good");
        continueBntLab.text = LanguageManager.GetInstance().GetText("continue");

        // Holds the clerk idle while the result panel is shown, and the buttons send the next
        // behavior message.
        BehaviorMessageCenter.instance.SendMessage(mClerkInfo.clerk, new BehaviorMessageData(BehaviorMsgType.DO_NOTHING), false);
    }

    void BindEvent()
    {
        UIEventListener.Get(goodBnt).onClick = OnEventGoodStudy;
        UIEventListener.Get(continueBnt).onClick = OnEventContinueStudy;
    }

    void InitInfo()
    {
        int addExpStudy = 0;
        // A sped-up session is credited as if the full study time had passed. The gain is
        // floor(the building's exp-per-time rate × study time), and it is written onto the item as
        // origin exp plus that gain. For example, a rate of 2.5 over a time of 100 adds 250 to the
        // origin exp.
        if (mClerkInfo.isSpeedStudy())
        {
           BJDebug.Log("=================StudyEnd======================加速学习======================================");
            float timeStudy = mClerkInfo.GetStudyTime();
            addExpStudy = (int)Mathf.Floor(mClerkInfo.clerk.mBuilding.data.GetSkillExpAddSpeed() * timeStudy);

            int index = mClerkInfo.GetStudyIndex();
            MasteryItem item = mClerkInfo.skillInfo.GetMasteryInfoIsArr()[index];
            // The exp is assigned only when the array slot at the study index holds an item.
            if (item != null)
            {
                item.exp = mClerkInfo.GetStudyOriginExp() + addExpStudy;
            }
        }
        else {
            // A normal session has already updated the item's exp, so the gain is its current exp
            // minus the exp recorded when the study started.
            addExpStudy = mClerkInfo.skillInfo.GetMasteryItem(mClerkInfo.GetStudyBuildId()).exp - mClerkInfo.GetStudyOriginExp();
        }


        desLab.text = string.Format(LanguageManager.GetInstance().GetText("study_end_des"), mClerkInfo.name, mBuildingConfig.name, addExpStudy);

        roleSp.spriteName = mClerkInfo.config.icon + "";
        roleSp.MakePixelPerfect();
        roleSp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
  

        skillIcon.spriteName = mBuildingConfig.id + "";

        // Here the item is looked up by the building config's type.
        MasteryItem currentItem = mClerkInfo.skillInfo.GetMasteryItem(mBuildingConfig.type);

        if (currentItem != null)
        {
            level.text = currentItem.level.ToString();
            SkillLevelConfig currentExp = ClerkManager.GetInstance().GetSkillLevelConfig(currentItem.level);
            // The exp shown is measured from the current level's threshold. An item exp of 250,
            // with this level at 200 and the next at 400, gives "50/200" and a slider value of
            // 0.25.
            int exp = (int)currentItem.exp - currentExp.exp;
            Debug.Log(currentItem.exp);
            Debug.Log(currentExp.exp);
            SkillLevelConfig nexExp = ClerkManager.GetInstance().GetSkillLevelConfig(currentItem.level + 1);
            // No config for the next level means the skill is at its top level, so the bar is
            // shown full.
            if (nexExp == null)
            {
                skillExpLab.text = "Max/Max";
                skillSlider.value = 1f;
            }
            else
            {
                skillExpLab.text = exp.ToString() + "/" + (nexExp.exp - currentExp.exp).ToString();
                skillSlider.value = (float)exp / (float)(nexExp.exp - currentExp.exp);
            }
        }
    }

    IEnumerator expProgress(SkillLevelConfig nexExp)
    {
        yield return 0;
        if (nexExp == null)
        {
            skillSlider.value = 1f;
        }
    }

    private void ClosePanel()
    {
        gameObject.GetComponent<UIComponent>().End();
    }

    private void OnEventGoodStudy(GameObject go)
    {
        BehaviorMessageCenter.instance.SendMessage(mClerkInfo.clerk, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP), false);
        ClosePanel();
    }

    private void OnEventContinueStudy(GameObject go)
    {
        // Reopens the study room for the same clerk, passing null as the second argument.
        StudyRoomController.Create(mClerkInfo,null,mClerkInfo.clerk);

        ClosePanel();
    }
}
