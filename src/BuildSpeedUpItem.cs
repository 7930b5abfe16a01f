/*
 * One row of the speed-up list: either the diamond row, which finishes the work at once, or a row
 * for one speed-up item type. Init picks the layout and click handlers from the item type, and the
 * owning panel pushes the current diamond price through SetDiamond and ends any open dialog
 * through CloseDlg. Item rows spend one item directly or open the batch dialog, and on success
 * they move the building's end time earlier by the item's effect. The diamond row, after its
 * checks, only switches the building to the SpeedUp state.
 */
using UnityEngine;

public class BuildSpeedUpItem : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.GameObject itemObj;
    [SerializeField]
    private UISprite itemIcon;
    [SerializeField]
    private UISprite itemBg;
    [SerializeField]
    private GameObject lineObj;
    [SerializeField]
    private UILabel itemNum;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel desc;
    [SerializeField]
    private GameObject useDiamondBtn;
    [SerializeField]
    private UILabel useDiamondNum;
    [SerializeField]
    private GameObject useItemBtn;
    [SerializeField]
    private UILabel useItemBtnLab;
    [SerializeField]
    private GameObject batchUseBtn;
    [SerializeField]
    private UILabel batchUseBtnLab;
    private KnapsackItem mItem;
    private BuildingInfo mInfo;
    private int diamondNum;
    /// <summary>
    /// Last confirm dialog or batch panel this row opened, kept so CloseDlg can end it when the
    /// panel closes.
    /// </summary>
    private GameObject dlgGo;

    public void Init(KnapsackItem item,BuildingInfo info)
    {
        mItem = item;
        mInfo = info;
        // Names the row after its numeric item type.
        this.gameObject.name = ((int)item.type).ToString();
        itemIcon.spriteName = GlobalFormat.GetKnapSprName((int)mItem.type);
        // BuildAccelerationO is the last row the panel adds, so its separator line is hidden.
        if (item.type == KnapsackType.BuildAccelerationO)
        {
            lineObj.SetActive(false);
        }
        else
        {
            lineObj.SetActive(true);
        }
        if (mItem.type == KnapsackType.Diamond)
        {
            itemBg.spriteName = "Floor-2";
            itemNum.gameObject.SetActive(false);
            title.text = LanguageManager.GetInstance().GetText("build_immediately");
            desc.text = LanguageManager.GetInstance().GetText("use_diamond_to_complete_build");
            useDiamondBtn.SetActive(true);
            useItemBtn.SetActive(false);
            batchUseBtn.SetActive(false);
            UIEventListener.Get(useDiamondBtn).onClick = OnUseDiamondBtn;
        }
        else
        {
            // The background comes from the last digit of the type value, e.g. a type value of 23
            // gives "Floor-3".
            itemBg.spriteName = "Floor-" + (int)mItem.type % 10;
            itemNum.gameObject.SetActive(true);
            itemNum.text = string.Format(LanguageManager.GetInstance().GetText("num_piece_format"), mItem.num);
            title.text = mItem.GetName();
            desc.text = mItem.GetDesc();
            useItemBtnLab.text = LanguageManager.GetInstance().GetText("use_lab");
            batchUseBtnLab.text = LanguageManager.GetInstance().GetText("batch_use_btn_lab");
            useDiamondBtn.SetActive(false);
            useItemBtn.SetActive(true);
            batchUseBtn.SetActive(true);
            UIEventListener.Get(useItemBtn).onClick = OnUseItemBtn;
            UIEventListener.Get(batchUseBtn).onClick = OnBatchUseBtn;
            UIEventListener.Get(itemObj).onClick = OnItemObj;
        }
    }

    public void SetDiamond(int num)
    {
        // The panel calls this every frame with the current price, so the label follows the
        // remaining time.
        diamondNum = num;
        useDiamondNum.text = diamondNum.ToString();
    }

    public void CloseDlg()
    {
        if (dlgGo != null)
        {
            dlgGo.GetComponent<UIComponent>().End();
        }
    }

    void OnUseDiamondBtn(GameObject go)
    {
        if (!CheckCanClick())
        {
            return;
        }
        // IsItemEnough receives the confirm step as a callback; during a guide the confirm dialog
        // is skipped and the speed-up runs directly.
        if (!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, diamondNum, true, delegate(GameObject g) 
        {
            if (!GuideManager.GetInstance().IsGuiding())
            {
                dlgGo = BasicWidgetFactory.GetInstance().CreateConfirmDlg(_SpeedUpByDiamond, null, string.Format(LanguageManager.GetInstance().GetText("building_speed_up_confirm"), diamondNum));
            }
            else
            {
                _SpeedUpByDiamond(null);
            }
            
        }))
        {
            return;
        }
    }

    private void _SpeedUpByDiamond(GameObject go)
    {
        // Checked again because the confirm dialog may be answered after more time has passed.
        if (!CheckCanClick())
        {
            return;
        }
        // The panel's Update sees the SpeedUp state, closes every row dialog and then closes
        // itself.
        mInfo.UpdateState(QuavaNixObjState.SpeedUp);
    }

    void OnItemObj(GameObject go)
    {
        KnapFromController.Create((int)mItem.type, true);
    }

    void OnUseItemBtn(GameObject go)
    {
        // The stock check comes before the time check, so an empty stock shows the lack tip first.
        if (mItem.num < 1)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("speed_up_item_lack"));
            return;
        }
        if (!CheckCanClick())
        {
            return;
        }
        // Uses exactly one item; the batch dialog handles larger counts.
        BuildingManager.GetInstance().OnUseItemToSpeedUpBuild(mInfo.uid, (int)mItem.type, 1, mInfo.currentState == QuavaNixObjState.Upgrade, OnUseItemSuccess);
    }

    void OnUseItemSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json);
        GoodsConfig config = GoodsManager.GetInstance().GetGoodsConfigOfId((int)mItem.type);
        if (mInfo.currentState == QuavaNixObjState.Upgrade)
        {
            // Shifts the end time by one item's effect, e.g. end 5000 with a 300 s item becomes
            // 4700.
            mInfo.SetUpgradeCurrentProcess(mInfo.GetUpgradeEndTime() - (int)config.effectValue);
        }
        else if (mInfo.currentState == QuavaNixObjState.Build)
        {
            mInfo.SetBuildCurrentProcess(mInfo.GetBuildEndTime() - (int)config.effectValue);
        }
        RefreshItemNum();
    }

    void OnBatchUseBtn(GameObject go)//批量加速
    {
        if (mItem.num < 1)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("speed_up_item_lack"));
            return;
        }
        // RefreshItemNum is passed as the success callback, so this row's count label updates
        // after a batch use.
        dlgGo = BatchUsePanelController.Create(mItem, mInfo, RefreshItemNum).gameObject;
    }

    void RefreshItemNum()
    {
        itemNum.text = mItem.num.ToString();
    }

    bool CheckCanClick()
    {
        // Same five-second rule as the batch dialog; states other than Build and Upgrade leave
        // remainTime at 0 and refuse.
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
}
