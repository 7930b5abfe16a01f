/*
 * Builds the main tabbed window. Create loads the window prefab under the UI anchor and runs Init,
 * which sets the tab texts and buttons, instantiates the five tab panels under mTogPanel and hooks
 * each toggle's onChange. Which panel a tab shows depends on the manager's status value (1, 2 or
 * 3), read again on every change, so the same tab can open the task-start panel or its own panel.
 * One frame after Init the Task tab is switched on, and that onChange does the first refresh.
 * Switching a tab off hides its panel, and for Task and Match it also stops their periodic
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MedicalShipPanelController : MonoBehaviour
{
    /// <summary>
    /// Resources paths that are loaded and instantiated; each prefab must carry the component
    /// fetched from it.
    /// </summary>
    private const string PREFAB_PATH = "GuiPrefab/MedicalShip/Panel_MedicalShip";
    private const string TASK_PATH = "GuiPrefab/MedicalShip/TogPanel_Task";
    private const string TASK_START_PATH = "GuiPrefab/MedicalShip/TogPanel_TaskStart";
    private const string MATCH_PATH = "GuiPrefab/MedicalShip/TogPanel_Match";
    private const string RANK_PATH = "GuiPrefab/MedicalShip/TogPanel_Rank";
    private const string REWARD_PATH = "GuiPrefab/MedicalShip/TogPanel_Reward";
    private const string MESSAGE_PATH = "GuiPrefab/MedicalShip/Panel_MedicalMessage";

    public enum MedicalShipPanel
    {
        Task,
        Match,
        Rank,
        Reward
    }

    private bool NetEvening = false;   
    public UIToggle mTogTask;
    public UIToggle mTogMatch;
    public UIToggle mTogRank;
    public UIToggle mTogReward;

    public GameObject mTogPanel;

    /// <summary>
    /// Two labels per tab; InitLab gives both the same localized text.
    /// </summary>
    public UILabel[] mTogTaskLab = new UILabel[2];
    public UILabel[] mTogMatchLab = new UILabel[2];
    public UILabel[] mTogRankLab = new UILabel[2];
    public UILabel[] mTogRewardLab = new UILabel[2];

    public GameObject closeBt;
    public GameObject mIntroBt;
    
    private MedicalShipTaskPanelController mTaskController;
    private MedicalShipMatchPanelController mMatchController;
    private MedicalShipRankPanelController mRankController;
    private MedicalShipRewardPanelController mRewardController;

    private MedicalShipTaskStartPanelController mTaskStartController;
    private MedicalShipMessageInfoController mMessageController;

    public static MedicalShipPanelController Create()
    {
        // Init runs right away, so the caller receives an already wired window.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());

        MedicalShipPanelController controller = obj.GetComponent<MedicalShipPanelController>();
        controller.Init();
        return controller;
    }

    private void Init()
    {
        InitTogPanel();
        InitLab();
        InitTogEvent();

        StartCoroutine(InitTog());
    }

    private void InitTogPanel()
    {

    }

    private void InitLab()
    {
        string str = LanguageManager.GetInstance().GetText("medical_ship_title_task");
        mTogTaskLab[1].text = str;
        mTogTaskLab[0].text = str;
        str = LanguageManager.GetInstance().GetText("medical_ship_title_match");
        mTogMatchLab[1].text = str;
        mTogMatchLab[0].text = str;
        str = LanguageManager.GetInstance().GetText("medical_ship_title_rank");
        mTogRankLab[1].text = str;
        mTogRankLab[0].text = str;
        str = LanguageManager.GetInstance().GetText("medical_ship_title_reward");
        mTogRewardLab[1].text = str;
        mTogRewardLab[0].text = str;
        UIEventListener.Get(closeBt).onClick = OnClose;
        UIEventListener.Get(mIntroBt).onClick = OnIntro;
        // These click handlers fire even when InitTogEvent has disabled the toggle component, so
        // in status 1 or 2 a click on Match or Reward can still show a tip.
        UIEventListener.Get(mTogMatch.gameObject).onClick = OnMatch;
        UIEventListener.Get(mTogReward.gameObject).onClick = OnReward;
    }


    void OnClose(GameObject go)
    {
        this.GetComponent<UIComponent>().End();
    }

    void OnMatch(GameObject go)
    {
        // Status 1 shows the "medical_ship_is_not_start" text and status 2 the
        // "medical_ship_is_start_miss" text; any other status shows nothing here.
        if (MedicalShipManager.GetInstance().GetStatus() == 1)
        {
            WeakTip.CreateTip(GetText("medical_ship_is_not_start"));
        }
        else if (MedicalShipManager.GetInstance().GetStatus() == 2)
        {
            WeakTip.CreateTip(GetText("medical_ship_is_start_miss"));
        }
        else
        {
            
        }
    }
    void OnReward(GameObject go)
    {
        if (MedicalShipManager.GetInstance().GetStatus() == 1)
        {            
        }
        else if (MedicalShipManager.GetInstance().GetStatus() == 2)
        {
            WeakTip.CreateTip(GetText("medical_ship_is_start_miss"));
        }
        else
        {
        }
    }

    void OnIntro(GameObject go)
    {
        // Each click creates a new popup, initialised before it is parented to this window;
        // mMessageController keeps only the latest one.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(MESSAGE_PATH)) as GameObject;
        mMessageController = obj.GetComponent<MedicalShipMessageInfoController>();
        mMessageController.InitMessage();
        NGUIUtility.SetParent(obj, this.gameObject);
    }

    void InitStart(int stat)
    {

    }
    private void InitTogEvent()
    {
        // The start, task, match, rank and reward panels are created in this order, all parented
        // to mTogPanel.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(TASK_START_PATH)) as GameObject;
        mTaskStartController = obj.GetComponent<MedicalShipTaskStartPanelController>();
        NGUIUtility.SetParent(obj, mTogPanel);

        GameObject obj1 = UnityEngine.Object.Instantiate(Resources.Load(TASK_PATH)) as GameObject;
        mTaskController = obj1.GetComponent<MedicalShipTaskPanelController>();
        NGUIUtility.SetParent(obj1, mTogPanel);

        GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load(MATCH_PATH)) as GameObject;
        NGUIUtility.SetParent(obj2, mTogPanel);
        mMatchController = obj2.GetComponent<MedicalShipMatchPanelController>();

        GameObject obj3 = UnityEngine.Object.Instantiate(Resources.Load(RANK_PATH)) as GameObject;
        NGUIUtility.SetParent(obj3, mTogPanel);
        mRankController = obj3.GetComponent<MedicalShipRankPanelController>();

        GameObject obj4 = UnityEngine.Object.Instantiate(Resources.Load(REWARD_PATH)) as GameObject;
        NGUIUtility.SetParent(obj4, mTogPanel);
        mRewardController = obj4.GetComponent<MedicalShipRewardPanelController>();

        //初始化让所有界面不显示  因为UItoggle中有内置isactive 函数获取的是NGUI本身的控制情况，而不是gameobject的  
        mTaskStartController.gameObject.SetActive(false);
        mTaskController.gameObject.SetActive(false);
        mMatchController.gameObject.SetActive(false);
        mRankController.gameObject.SetActive(false);
        mRewardController.gameObject.SetActive(false);
        // The status decides the starting setup. Status 1 prepares the start panel and disables
        // the Match toggle; status 2 does the same and also disables Reward; status 3 prepares the
        // task panel; any other value prepares nothing.
        if (MedicalShipManager.GetInstance().GetStatus() == 1)
        {
            mTaskStartController.InitStart(1);
            mTogMatch.GetComponent<UIToggle>().enabled = false;
        }
        else if (MedicalShipManager.GetInstance().GetStatus() == 2)
        {
            mTaskStartController.InitStart(2);
            mTogMatch.GetComponent<UIToggle>().enabled = false;
            mTogReward.GetComponent<UIToggle>().enabled = false;
        }
        else if (MedicalShipManager.GetInstance().GetStatus() == 3)
        {
            mTaskController.InitStart();
        }

        // onChange fires both when a tab switches on and when it switches off, so each handler
        // branches on value.
        EventDelegate.Add(mTogTask.onChange, () =>
        {
            if (mTogTask.value)
            {
                if (MedicalShipManager.GetInstance().GetStatus() == 1)
                {
                    mTaskStartController.InitStart(1);
                    mTaskStartController.Refresh();
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 2)
                {
                    mTaskStartController.InitStart(2);
                    mTaskStartController.Refresh();
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 3)
                {
                    mTaskController.Refresh();
                }
            }
            else
            {
                // Switching Task off stops the task refresh and hides both task panels, since the
                // status decided which of them was shown.
                mTaskController.StopRefreshTask();
                mTaskController.gameObject.SetActive(false);
                mTaskStartController.gameObject.SetActive(false);

            }
        });

        EventDelegate.Add(mTogMatch.onChange, () =>
        {
            if (mTogMatch.value)
            {
                if (MedicalShipManager.GetInstance().GetStatus() == 1)
                { }
                else if (MedicalShipManager.GetInstance().GetStatus() == 2)
                {
                    // In status 2 the Match tab shows the task-start panel; status 1 does nothing.
                    mTaskStartController.InitStart(2);
                    mTaskStartController.Refresh();
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 3)
                {
                    // Starts the match polling loop; the off branch below stops it, so loops do
                    // not pile up when the tab is reopened.
                    mMatchController.Refresh();
                }
            }
            else
            {
                mMatchController.StopRefresh();
                mMatchController.gameObject.SetActive(false);
            }
        });

        EventDelegate.Add(mTogRank.onChange, () =>
        {
            if (mTogRank.value)
            {
                if (MedicalShipManager.GetInstance().GetStatus() == 1)
                {
                    // Rank refreshes with the status value in each of statuses 1 to 3; any other
                    // value shows nothing.
                    mRankController.Refresh(MedicalShipManager.GetInstance().GetStatus());
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 2)
                {
                    mRankController.Refresh(MedicalShipManager.GetInstance().GetStatus());
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 3)
                {
                    mRankController.Refresh(MedicalShipManager.GetInstance().GetStatus());
                }
            }
            else
            {
                mRankController.gameObject.SetActive(false);
            }
        });

        EventDelegate.Add(mTogReward.onChange, () =>
        {
            if (mTogReward.value)
            {
                if (MedicalShipManager.GetInstance().GetStatus() == 1)
                {
                    mRewardController.Refresh(MedicalShipManager.GetInstance().GetStatus());
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 2)
                {
                    // In status 2 the Reward tab shows the task-start panel instead of the reward
                    // panel.
                    mTaskStartController.InitStart(2);
                    mTaskStartController.Refresh();
                }
                else if (MedicalShipManager.GetInstance().GetStatus() == 3)
                {
                    mRewardController.Refresh(MedicalShipManager.GetInstance().GetStatus());
                }
            }
            else
            {
                mRewardController.gameObject.SetActive(false);
            }
        });
    }

	private IEnumerator InitTog()
	{
		// Yielding a plain value waits one frame, so the Task tab is selected only after the
		// panels created in Init have run Start.
		yield return 1;
		Active(MedicalShipPanel.Task);
	}
    private void Active(MedicalShipPanel panel)
    {
        switch (panel)
        {
            case MedicalShipPanel.Task:           
                // Setting value to true, when the toggle was off, triggers that toggle's onChange
                // handler registered in InitTogEvent.
                mTogTask.value = true;            
                break;
            case MedicalShipPanel.Match:
                mTogMatch.value = true;  
                break;
            case MedicalShipPanel.Rank:
                mTogRank.value = true;
                break;
            case MedicalShipPanel.Reward:
                mTogReward.value = true;       
                break;
        }
    }

    private void RefreshTitle(MedicalShipPanel panel)
    {
        switch (panel)
        {
            case MedicalShipPanel.Task:
                break;
            case MedicalShipPanel.Match:
                break;
            case MedicalShipPanel.Rank:
                break;
            case MedicalShipPanel.Reward:
                break;
        }
    }


    private string GetText(string key)
    {

        return LanguageManager.GetInstance().GetText(key);
    }

}
