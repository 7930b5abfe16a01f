/*
 * Builds a panel describing one of a clerk's mastery skills and lets the player remove it. Create
 * instantiates the prefab under the UI anchor and stores the skill index, clerk and callback. It
 * then fills the fixed texts, binds the buttons and loads the skill's building config and level
 * config. Removal takes two taps and sends a socket command only when the clerk is not studying.
 * The success handler drops the item from the clerk's skill info, invokes the callback and closes
 * the panel.
 */
using System;
using UnityEngine;
using LitJson;

public class MasteryInfoController : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/Panel_MasteryInfo";

    public UILabel titleLab;

    public UISprite masteryIcon;
    public UILabel masteryLevel;
    public UILabel masteryDes;

    public GameObject buttonGo;
    public UILabel buttonLab;

    public UILabel desLab;
    public GameObject bgBoxGo;

    int selectedSkillIndex;
    ClerkInfo mClerkInfo;
    MasteryItem mMasteryItem;
    EventDelegate.Callback mCallback;
    /// <summary>
    /// Counts taps on the remove button. The first tap only shows a confirm tip, so removal needs a
    /// second tap. The count is never reset while the panel exists.
    /// </summary>
    int mAgainClickCounts = 0;


    public static MasteryInfoController Create(int skillIndex, ClerkInfo clerkInfo, EventDelegate.Callback callback)
    {
        GameObject res = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(res, UIManager.GetInstance().GetUIAnchor());
        MasteryInfoController controller = res.GetComponent<MasteryInfoController>();
        controller.selectedSkillIndex = skillIndex;
        controller.mClerkInfo = clerkInfo;
        controller.mCallback = callback;
        // The fields must be set before Init, because InitInfo reads the clerk and skill index
        // right away.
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
        buttonLab.text = LanguageManager.GetInstance().GetText("remove");
        desLab.text = LanguageManager.GetInstance().GetText("remove_bottom_des");
    }

    void InitInfo()
    {
        mMasteryItem = mClerkInfo.skillInfo.GetMasteryItem(selectedSkillIndex);
        BuildingConfig buildConfig = BuildingManager.GetInstance().GetBuildingConfig(mMasteryItem.buildId);


        titleLab.text = LanguageManager.GetInstance().GetText("mastery") + ":" + buildConfig.name;

        masteryIcon.spriteName = buildConfig.id.ToString();
        masteryLevel.text = mMasteryItem.level.ToString();
      

        SkillLevelConfig slc = ClerkManager.GetInstance().GetSkillLevelConfig(mMasteryItem.level);
        // Fills the description template with the current level's rate and ability-add rate.
        masteryDes.text = string.Format(LanguageManager.GetInstance().GetText("remove_skill_des"), slc.rate,slc.addAbilityRate);

    }

    void BindEvent()
    {
        UIEventListener.Get(buttonGo).onClick = OnEventRemove;
        UIEventListener.Get(bgBoxGo).onClick = OnEventBoxOutSide;
    }

    void OnEventRemove(GameObject go)
    {
        if (mAgainClickCounts < 1)
        {
            WeakTip.CreateTip(TipOffset.Center, GlobalFormat.GetAgainClickTips("remove"));
            mAgainClickCounts++;
        }
        else
        {

            // Even after confirmation, a clerk who is studying cannot lose a skill, and the tap
            // returns without sending anything.
            if (mClerkInfo.currentState == QuavaNixObjState.Study)
            {
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("skill_study_doing"));
                return;
            }

            SocketNetCommand cmd = new SocketNetCommand(22112, NetRemoveMasterySucced, NetRemoveMasteryFail);
            cmd.AddField("workerId", mClerkInfo.uId);
            cmd.AddField<int>("skillId", (int)mMasteryItem.buildId);
            SocketDelayManager.Instance.SendDelay(cmd, true);
        }



       
    }

    void OnEventBoxOutSide(GameObject go)
    {
        ClosePanel();
    }

    void ClosePanel()
    {
        gameObject.GetComponent<UIComponent>().End();
    }

    void NetRemoveMasterySucced(JsonValue json)
    {
        // Local state changes only after the server accepts. The caller's callback then refreshes
        // its view before the panel closes.
        mClerkInfo.skillInfo.RemoveMasteryItem(mMasteryItem.buildId);
        mCallback.Invoke();
        ClosePanel();
    }
    void NetRemoveMasteryFail(JsonValue json)
    {
        WeakTip.CreateTip(LanguageManager.GetInstance().GetText("skill_study_doing"));
    }

}
