/*
 * Shows the panel for a clerk who is studying at a building, with a live diamond price to finish
 * early. Create resolves the building from the clerk's study build id and runs Init, and Update
 * keeps the price current every frame. Stopping opens the StudyEnd panel at once. Speeding up
 * first checks diamonds, asks for a second tap, marks the study as sped up and then opens
 * StudyEnd.
 */
using System;
using UnityEngine;
using QuavaNix;
using BehaviorTree;

public class StudyDoing : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/panel_StudyIng";

    public UILabel desLab;

    public GameObject stopBnt;
    public UILabel stopBntLab;

    public GameObject continueBnt;
    public UILabel continueBntLab;

    public GameObject speedBnt;
    public UILabel speedBntLab;
    public UILabel speedCostMoney;


    public GameObject closeBnt;

    QuavaNixClerk mQuavaNixClerk;
    ClerkInfo mClerkInfo;
    BuildingConfig mBuildingConfig;

    /// <summary>
    /// The study time one diamond buys, copied from the global config in Awake.
    /// </summary>
    float mCostUnit = 0;
    private int mAgainClickCounts = 0;

    public static StudyDoing Create(QuavaNixClerk obj,ClerkInfo clerkInfo)
    {
        GameObject res = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(res, UIManager.GetInstance().GetUIAnchor());
        StudyDoing controller = res.GetComponent<StudyDoing>();
        controller.mClerkInfo = clerkInfo;
        controller.mBuildingConfig = BuildingManager.GetInstance().GetBuildingConfig(clerkInfo.GetStudyBuildId());
        controller.mQuavaNixClerk = obj;
        controller.Init();
        return controller;
    }

    private void Awake()
    {

        // Awake runs during Instantiate inside Create, so this value is set before Init computes
        // the first price.
        mCostUnit = GlobalConfig.GetInstance().speedUpStudyTimePerDiamond * 1f;
    }

    void Update()
    {
        if (mClerkInfo != null)
        {
            float resTime = mClerkInfo.GetStudyTime() - mClerkInfo.GetTimeCounter();
            // The price is the remaining time divided by the time per diamond, rounded up. For
            // example, 130 remaining at 60 per diamond gives ceil(2.17) = 3.
            int cost = (int)Mathf.Ceil((1f / mCostUnit) * resTime);
            speedCostMoney.text = cost.ToString();
        }
    }

    void Init()
    {
        InitFixedInfo();
        BindEvent();
    }

    void InitFixedInfo()
    {
        desLab.text = string.Format(LanguageManager.GetInstance().GetText("study_doing_des"), mBuildingConfig.name);
        stopBntLab.text = LanguageManager.GetInstance().GetText("stop_study");
        speedBntLab.text = LanguageManager.GetInstance().GetText("speed_study");

        float resTime = mClerkInfo.GetStudyTime() - mClerkInfo.GetTimeCounter();
        int cost = (int)Mathf.Ceil((1f / mCostUnit) * resTime);
        speedCostMoney.text = cost.ToString();
    }

    void BindEvent()
    {
        UIEventListener.Get(stopBnt).onClick = OnEventStopStudy;
        UIEventListener.Get(speedBnt).onClick = OnEventSpeedStudy;

        UIEventListener.Get(closeBnt).onClick = OnEventClose;
    }

    void OnEventStopStudy(GameObject go)
    {
        // Without the speed flag, StudyEnd reports only the exp gained so far.
        StudyEnd.Create(mClerkInfo, mClerkInfo.clerk);
        ClosePanel();
    }

    void OnEventContinueStudy(GameObject go)
    {
        ClosePanel();
    }

    void OnEventSpeedStudy(GameObject go)
    {
        float resTime = mClerkInfo.GetStudyTime() - mClerkInfo.GetTimeCounter();
        int cost = (int)Mathf.Ceil((1f / mCostUnit) * resTime);
        if (KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, cost, true, null))
        {
            if (mAgainClickCounts < 1)
            {
                WeakTip.CreateTip(TipOffset.Center, GlobalFormat.GetAgainClickTips("speed_study"));
                mAgainClickCounts++;
            }
            else
            {
                // The speed flag must be set before StudyEnd.Create, because StudyEnd reads it
                // while building its text and then awards exp for the full study time.
                mClerkInfo.SetSpeedStudy(true);
                StudyEnd.Create(mClerkInfo, mClerkInfo.clerk);
                ClosePanel();
            }

        }
    }


    void OnEventClose(GameObject go)
    {
        ClosePanel();
    }

    void ClosePanel()
    {
        gameObject.GetComponent<UIComponent>().End();
    }



}
