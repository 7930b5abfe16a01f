/*
 * Shows a dialog for spending several speed-up items at once on a building that is being built or
 * upgraded. Create loads the prefab, stores the item, building and callback, then runs Init, which
 * fills the labels, wires the buttons and the number field, and picks a starting count. The count
 * in curNum is kept between 1 and the stock by the field handler and the plus and minus buttons,
 * while Update recomputes the remaining time every frame against mEndTime. Use sends the count to
 * BuildingManager; on success the local end time is moved earlier, the callback runs and the
 * dialog closes.
 */
using System;
using UnityEngine;

public class BatchUsePanelController : MonoBehaviour
{
    private const string GUI_PATH = "GuiPrefab/Panel_BatchUse";

    [SerializeField]
    private UILabel title;
    [SerializeField]
    private KnapsackItemController itemCtr;
    [SerializeField]
    private UILabel selectNumTip;
    [SerializeField]
    private UIInput numInput;
    [SerializeField]
    private UILabel totalSpeedUpTimeTip;
    [SerializeField]
    private UILabel totalSpeedUpTimeVal;
    [SerializeField]
    private UILabel remainBuildTimeTip;
    [SerializeField]
    private UILabel remainBuildTimeVal;
    [SerializeField]
    private UILabel beyondTip;
    [SerializeField]
    private GameObject returnBtn;
    [SerializeField]
    private GameObject decBtn;
    [SerializeField]
    private GameObject addBtn;
    [SerializeField]
    private GameObject useBtn;
    [SerializeField]
    private UILabel useBtnLab;

    private KnapsackItem mItem;
    private BuildingInfo mInfo;
    /// <summary>
    /// Looked up in InitData from the item type; its effectValue is the number of seconds one item
    /// removes, and Update, InitData and RefreshSpeedUpTime all read it.
    /// </summary>
    private GoodsConfig mConfig;
    /// <summary>
    /// Number of items to use; the number field handler and the plus and minus buttons keep it at
    /// least 1 and at most mItem.num.
    /// </summary>
    private int curNum = 1;
    /// <summary>
    /// End time of the current build or upgrade, fixed when the dialog opens and compared with the
    /// current game time in Update.
    /// </summary>
    private int mEndTime;

    /// <summary>
    /// Runs after a successful use, just before the dialog closes.
    /// </summary>
    private SystemDelegate.VoidDelegate mUseDel = null;


    /// <summary>
    /// The fields are set before Init because Init reads them, and Init runs here before the first
    /// Update, so mConfig and mEndTime are ready when Update first uses them.
    /// </summary>
    public static BatchUsePanelController Create(KnapsackItem item, BuildingInfo info, SystemDelegate.VoidDelegate batchUseDel)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>(GUI_PATH));
        BatchUsePanelController ctr = obj.GetComponent<BatchUsePanelController>();
        ctr.mItem = item;
        ctr.mInfo = info;
        ctr.mUseDel = batchUseDel;
        ctr.Init();
        return ctr;
    }

    void Update()
    {
        // Recomputed every frame so the remaining-time label counts down while the dialog is open.
        int remainSecond = mEndTime - (int)GameManager.GetInstance().GetCurrentTime();
        // A negative result means the selected items remove more time than is left. Example: 1000
        // s left, 300 s items and curNum 4 give 1000 - 1200 = -200, so the total turns red and the
        // beyond tip shows.
        int needUseNum = remainSecond - (int)mConfig.effectValue * curNum;
        if (needUseNum < 0)
        {
            totalSpeedUpTimeVal.color = Color.red;
            if (!beyondTip.gameObject.activeInHierarchy)
            {
                beyondTip.gameObject.SetActive(true);
            }
        }
        else
        {
            // Fixed color used while the selection still fits in the remaining time.
            totalSpeedUpTimeVal.color = new Color(0x40 / 255f, 0x9c / 255f, 0x06 / 255f);
            // The activeInHierarchy checks make SetActive run only when the tip's state actually
            // changes.
            if (beyondTip.gameObject.activeInHierarchy)
            {
                beyondTip.gameObject.SetActive(false);
            }
        }
        TimeSpan remainTimeSpan = TimeSpan.FromSeconds(remainSecond);
        // Days are folded into the hours so long spans stay whole, e.g. 90000 s shows 25:00:00
        // instead of losing the day.
        remainBuildTimeVal.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainTimeSpan.Hours + remainTimeSpan.Days * 24, remainTimeSpan.Minutes, remainTimeSpan.Seconds);
    }

    void Init()
    {
        // InitData runs last: it needs mItem and mInfo and sets mConfig, which RefreshSpeedUpTime
        // and Update depend on.
        InitStaticPart();
        BindEvent();
        InitData();
    }

    void InitStaticPart()
    {
        title.text = GetText("batch_use");
        selectNumTip.text = GetText("select_use_num_tip");
        totalSpeedUpTimeTip.text = GetText("speed_up_total_time_tip");
        remainBuildTimeTip.text = GetText("build_remain_time_tip");
        useBtnLab.text = GetText("use_lab");
        beyondTip.text = GetText("beyond_tip");
        itemCtr.Refresh(mItem);
    }

    void BindEvent()
    {
        UIEventListener.Get(returnBtn).onClick = OnReturnBtn;
        UIEventListener.Get(decBtn).onClick = OnDecBtn;
        UIEventListener.Get(addBtn).onClick = OnAddBtn;
        UIEventListener.Get(useBtn).onClick = OnUseBtn;
        EventDelegate.Add(numInput.onChange, OnNumInputChange);
        UIEventListener.Get(numInput.gameObject).onSelect = OnNumInputSelect;
    }

    void InitData()
    {
        mConfig = GoodsManager.GetInstance().GetGoodsConfigOfId((int)mItem.type);
        // A building in the Build state uses its build end time; any other state uses the upgrade
        // end time.
        mEndTime = mInfo.currentState == QuavaNixObjState.Build ? mInfo.GetBuildEndTime() : mInfo.GetUpgradeEndTime();
        int remainSecond = mEndTime - (int)GameManager.GetInstance().GetCurrentTime();
        // Starts with as many whole items as fit in the remaining time, capped by the stock. For
        // example, 1000 s left with 300 s items gives 3. With under one item's worth left, this
        // gives 1.
        curNum = Math.Max(1, remainSecond / (int)mConfig.effectValue);
        // Caps the starting count at the stock, e.g. 3 items fitting but only 2 in stock gives 2.
        if (curNum > mItem.num)
        {
            curNum = mItem.num;
        }
       
        // Puts the count into the field and fills the total speed-up label to match.
        numInput.value = curNum.ToString();
        RefreshSpeedUpTime();
    }

    void RefreshSpeedUpTime()
    {
        // Total seconds removed is effectValue times the count, e.g. 300 s × 3 = 900 s, shown as
        // 00:15:00.
        TimeSpan totalTimeSpan = TimeSpan.FromSeconds(mConfig.effectValue * curNum);
        totalSpeedUpTimeVal.text = string.Format("{0:D2}:{1:D2}:{2:D2}", totalTimeSpan.Hours + totalTimeSpan.Days * 24, totalTimeSpan.Minutes, totalTimeSpan.Seconds);
    }

    void OnNumInputChange()
    {
        // An emptied field is left alone while typing; OnNumInputSelect puts the count back when
        // focus leaves.
        if (string.IsNullOrEmpty(numInput.value))
        {
            return;
        }
        // Text equal to curNum is skipped, so only a new number is parsed and clamped.
        if (numInput.value != curNum.ToString() )
        {
            curNum = int.Parse(numInput.value);
            // Zero is raised to 1 and a count above the stock is lowered to it; in each case the
            // field text is rewritten with the clamped value.
            if (curNum == 0)
            {
                curNum = 1;
                numInput.value = "1";
            }
            else if (curNum > mItem.num)
            {
                curNum = mItem.num;
                numInput.value = curNum.ToString();
            }
            else
            {
                // Rewrites the parsed number in plain form, e.g. "007" becomes "7".
                numInput.value = curNum.ToString(); 
            }
            
        }
    }

    void OnNumInputSelect(GameObject go, bool isSelect)
    {
        // When focus leaves an empty field, the last valid count is put back.
        if (!isSelect && string.IsNullOrEmpty(numInput.value))
        {
            numInput.value = curNum.ToString();
        }
    }

    void OnReturnBtn(GameObject go)
    {
        // Closes the dialog through its UIComponent; OnUseItemSuccess also ends here.
        GetComponent<UIComponent>().End();
    }

    void OnDecBtn(GameObject go)
    {
        // Minus stops at 1, so at least one item is always selected.
        if (curNum > 1)
        {
            curNum--;
            numInput.value = curNum.ToString();
            RefreshSpeedUpTime();
        }
    }

    void OnAddBtn(GameObject go)
    {
        // Plus stops at the stock count.
        if (curNum < mItem.num)
        {
            curNum++;
            numInput.value = curNum.ToString();
            RefreshSpeedUpTime();
        }
    }

    void OnUseBtn(GameObject go)
    {
        // Refuses when five seconds or less remain, showing a tip instead.
        if (!CheckCanClick())
        {
            return;
        }
        // The last argument tells the server whether this is an upgrade rather than a build.
        BuildingManager.GetInstance().OnUseItemToSpeedUpBuild(mInfo.uid, (int)mItem.type, curNum, mInfo.currentState == QuavaNixObjState.Upgrade, OnUseItemSuccess);
    }

    void OnUseItemSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json);
        GoodsConfig config = GoodsManager.GetInstance().GetGoodsConfigOfId((int)mItem.type);
        if (mInfo.currentState == QuavaNixObjState.Upgrade)
        {
            // Moves the end earlier by the total removed, e.g. end 5000 with 3 items of 300 s
            // gives 4100.
            mInfo.SetUpgradeCurrentProcess(mInfo.GetUpgradeEndTime() - (int)config.effectValue * curNum);
        }
        else if (mInfo.currentState == QuavaNixObjState.Build)
        {
            mInfo.SetBuildCurrentProcess(mInfo.GetBuildEndTime() - (int)config.effectValue * curNum);
        }
        // The callback runs before the dialog is ended.
        if (mUseDel != null)
        {
            mUseDel();
        }
        OnReturnBtn(null);
    }

    bool CheckCanClick()
    {
        // Stays 0 in any state other than Build or Upgrade, so the check then refuses.
        int remainTime = 0;
        if (mInfo.currentState == QuavaNixObjState.Build)
        {
            remainTime = mInfo.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
        }
        else if (mInfo.currentState == QuavaNixObjState.Upgrade)
        {
            remainTime = mInfo.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
        }
        if (remainTime <= 5)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("build_complete_soon_tip"));
            return false;
        }
        return true;
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
