/*
 * Shows one item worn by one clerk in a popup: quality frame, icon, filled attribute dots and one
 * row per attribute slot, plus buttons to re-roll the selected attribute, to unequip the item, and
 * to toggle a panel of attribute ranges for the item's quality. Create instantiates the prefab,
 * stores the parent clerk view, fills the panel with Refresh and then calls InitAttInfo, which
 * needs the mEquipConfig that Refresh sets. Re-roll and unequip send socket commands whose success
 * handlers update the shared EquipInfo and ClerkInfo and redraw this panel and the parent.
 * isCanClick gates all four button handlers, and a successful re-roll sets it to false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipPanelController : MonoBehaviour
{
    #region 变量

    private const string PREFAB_PATH = "GuiPrefab/Equip/Panel_Equip";

    public GameObject panel_1;
    
    public GameObject replaceBt;
    public UILabel s_replaceAtt;
    public UILabel freeLab;
    public UILabel priceLab;
    public GameObject dischargeBt;
    public UILabel s_discharge;
    public UILabel mOnlyOneTip;

    public UISprite equipQualityBg;
    public UISprite equipIcon;
    public UISprite[] equipPoint;

    public GameObject qusBtn;
    public GameObject closeBtn;
    public UILabel s_title;

    public UIGrid mAttrGrid;
    public GameObject mAttrChild;
    /// <summary>
    /// Clerk uid used both for the clerk lookup and as the "workerId" sent with both server
    /// commands.
    /// </summary>
    public string mWorkerUId = string.Empty;
    public List<AttrChildController> mListAttr = new List<AttrChildController>();

    public GameObject desPanel;
    public UILabel s_desTitle;
    public UILabel desAbilityLab;
    public UILabel desCharmLab;
    public UILabel desEfficLab;
    public UILabel desEngerLab;
    public UILabel desMoodLab;
    /// <summary>
    /// Set true only once the slide-out delay in Callback has run, not when the tween starts.
    /// </summary>
    private bool isOpenDesPanel = false;

    public bool isCanClick = true;
    public GameObject taskBtCompelete;

    private EquipConfig mEquipConfig;
    private EquipInfo mEquipInfo;
    /// <summary>
    /// Attribute row chosen through SetSelect; it is sent as "index" on re-roll and highlighted by
    /// Refresh when isAction is set.
    /// </summary>
    public int mSelectIndex = 0;

    private ClerkInfoController rootParent;

    #endregion
    void Awake()
    {
        desPanel.SetActive(false);
        UIEventListener.Get(closeBtn).onClick = OnEventClose;
        UIEventListener.Get(qusBtn).onClick = OnEventInfo;
        // Tapping the open range panel itself runs the same toggle as the question button, which
        // closes it.
        UIEventListener.Get(desPanel).onClick = OnEventInfo;
        UIEventListener.Get(dischargeBt).onClick = OnEventDischarge;
        UIEventListener.Get(replaceBt).onClick = OnEventReplace;
        
        s_title.text = LanguageManager.GetInstance().GetText("equip_title_attr");
        mOnlyOneTip.text = LanguageManager.GetInstance().GetText("equip_tip_only");
        s_discharge.text = LanguageManager.GetInstance().GetText("debug_btn_lab");
        s_replaceAtt.text = LanguageManager.GetInstance().GetText("attr_change_btn_lab");

        // Placeholder count; Refresh overwrites it with the real remaining free uses whenever the
        // item's attributes can be changed.
        freeLab.text = string.Format(LanguageManager.GetInstance().GetText("free_time_format"), 1);
    }

    public static EquipPanelController Create(EquipInfo info, string workerId,ClerkInfoController rootParent)
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        EquipPanelController gui = obj.GetComponent<EquipPanelController>() as EquipPanelController;
        gui.rootParent = rootParent;
        // Refresh must run before InitAttInfo, because the range text reads mEquipConfig, which
        // only Refresh sets.
        gui.Refresh(info, workerId);
		gui.InitAttInfo();
        return gui;
    }

	private void InitAttInfo()
	{
        s_desTitle.text = LanguageManager.GetInstance().GetText("attr_des_title");
        desAbilityLab.text = LanguageManager.GetInstance().GetText("medical_skill_value_label") + "+" + GetAttrRangeString(AttType.enum_ability);
        desEfficLab.text = LanguageManager.GetInstance().GetText("efficiency_value_label") + "+" + GetAttrRangeString(AttType.enum_efficiency);
        desCharmLab.text = LanguageManager.GetInstance().GetText("charm_value_label") + "+" + GetAttrRangeString(AttType.enum_charm);
        desEngerLab.text = LanguageManager.GetInstance().GetText("max_physical_value_label") + "+" + GetAttrRangeString(AttType.enum_max_energy);
        desMoodLab.text = LanguageManager.GetInstance().GetText("attr_type_5") + ": +" + GetAttrRangeString(AttType.enum_max_mood);
        // Subscribed here and removed in End, so every path that closes the panel through End
        // drops this listener.
        EventNotificationCenter.GetInstance().AddListener("mainline_complete_tip", ShowComplete);
	}

    private void ShowComplete()
    {
        taskBtCompelete.SetActive(true);
        taskBtCompelete.GetComponent<TaskAnim>().Play(HideTaskBt);
    }

    private void HideTaskBt()
    {
        taskBtCompelete.SetActive(false);
    }

	private string GetAttrRangeString(AttType type)
	{
		// The range comes from the attribute row matching the item's quality; efficiency passes 2
		// as GetRange's third argument, every other attribute passes 1.
		EquipAttConfig config = EquipManager.GetInstance().GetEquipAttConfig(type, (int)mEquipConfig.Quiality);
		
		int min = config.attrMinValue;
		int max = config.attrMaxValue;
		
		if (type == AttType.enum_efficiency)
		{
			return GlobalFormat.GetBrackets(GlobalFormat.GetRange(min,max,2));
		}

		return GlobalFormat.GetBrackets(GlobalFormat.GetRange(min,max,1));
	}

    public void Refresh(EquipInfo info = null, string workerUId = null,bool isAction = false)
    {
        // A null argument keeps the previous value, so Refresh(null, null, true) after a re-roll
        // redraws the same item for the same clerk.
        mEquipInfo = info == null ? mEquipInfo : info;
        mEquipConfig = EquipManager.GetEquipConfig(mEquipInfo.configId);
        mWorkerUId = workerUId == null ? mWorkerUId : workerUId;

        if (mEquipConfig.AttrChangable)
        {
            replaceBt.SetActive(true);
            int freeTime = GlobalConfig.GetInstance().refreshEquipAttrFreeCount;
            int currentTime = PlayerInfo.GetInstance().GetReplaceEquipAttrFreeCounts();
            // currentTime counts free uses already spent: with an allowance of 3 and 1 spent the
            // label reads 2; once spent reaches the allowance, the coin price is shown instead.
            if (currentTime >= freeTime)
            {
                freeLab.gameObject.SetActive(false);
                priceLab.transform.parent.gameObject.SetActive(true);
                // The price table is indexed by quality minus one, so quality 1 reads element 0
                // and quality 3 reads element 2.
                priceLab.text = GlobalConfig.GetInstance().refreshEquipAttrCoinCost[(int)mEquipConfig.Quiality - 1].ToString();
            }
            else
            {
                priceLab.transform.parent.gameObject.SetActive(false);
                freeLab.gameObject.SetActive(true);
                freeLab.text = string.Format(LanguageManager.GetInstance().GetText("free_time_format"), freeTime - currentTime);
            }
        }
        else
        {
            replaceBt.SetActive(false);
        }

        equipQualityBg.spriteName = HelpFunc.GetEquipQualityBg(mEquipConfig.Quiality);
        equipIcon.spriteName = GlobalFormat.GetKnapSprName(mEquipConfig.Id);
        equipIcon.MakePixelPerfect();
        equipIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        // Lights one dot per attribute the item has, out of three: with two attributes, dots 0 and
        // 1 are white and dot 2 shows the empty sprite.
        for (int i = 0; i < 3; ++i)
        {
            if (equipPoint[i] != null)
            {
                if (i + 1 <= mEquipInfo.attrInfos.Count)
                {
                    equipPoint[i].spriteName = "ZY-point-white";
                }
                else
                {
                    equipPoint[i].spriteName = "ZY-point-bottom";
                }
            }
        }


        mOnlyOneTip.enabled = !mEquipConfig.AttrChangable;

        // The template is enabled only while cloning so the new rows start active, then disabled
        // again so it does not show in the grid.
        mAttrChild.SetActive(true);

        // Rows are destroyed and rebuilt on every Refresh, one per AttrMaxCount slot, and
        // mListAttr is refilled to match.
        NGUIUtility.ClearChildren(mAttrGrid.gameObject);
        mListAttr.Clear();

        for (int i = 0; i < mEquipConfig.AttrMaxCount; ++i)
        {

            GameObject obj1 = NGUITools.AddChild(mAttrGrid.gameObject, (GameObject)mAttrChild);
            obj1.name = (i + 1).ToString();
            AttrChildController attChildCon = obj1.GetComponent<AttrChildController>();
            mListAttr.Add(attChildCon);

            // After a re-roll only the selected row gets the extra true flag; every other row is
            // refreshed normally.
            if (isAction && mSelectIndex == i)
            {
                attChildCon.Refresh(i, mEquipInfo, mWorkerUId,this,true);
            }
            else
            {
                attChildCon.Refresh(i, mEquipInfo, mWorkerUId, this);
            }
        }

        // Once the panel is locked, the unlock buttons' colliders are disabled so the new rows
        // ignore taps too.
        if (!isCanClick)
        {
            for (int i = 0; i < mListAttr.Count; i++)
            {
                mListAttr[i].mUnLockBtn.GetComponent<BoxCollider>().enabled = false;
            }
        }

        mAttrGrid.Reposition();
        mAttrChild.SetActive(false);
        ClerkInfo workerInfo = ClerkManager.GetInstance().GetClerkInfo(mWorkerUId);
       // The parent clerk view is redrawn as well, so stat changes from the equipment show there.
       rootParent.RefreshClerkInfo(workerInfo);
    } 

    #region Event

    private  void OnEventClose(GameObject go)
    {
        if (!isCanClick)
        {
            return;
        }
        End();
    }

    private void OnEventInfo(GameObject go)
    {
        if (!isCanClick)
        {
            return;
        }
        // Closing hides the range panel at once and slides back; opening slides 105 units left and
        // shows the panel only after the 0.2 s tween ends.
        if (isOpenDesPanel)
        {
            isOpenDesPanel = false;
            desPanel.SetActive(false);
            TweenPosition.Begin(panel_1, 0.2f, new Vector3(0, 0, 0));
        }
        else
        {
            TweenPosition.Begin(panel_1, 0.2f, new Vector3(-105, 0, 0)).StartCoroutine(Callback());
        }
    }
    IEnumerator Callback()
    {
        // Waits the same 0.2 s as the slide tween so the range panel appears once the slide has
        // finished.
        yield return new WaitForSeconds(0.2f);
        isOpenDesPanel = true;
        desPanel.SetActive(true);
    }

    private void OnEventDischarge(GameObject go)
    {
        if (!isCanClick)
        {
            return;
        }

        // Unequip request; no failure callback is registered, so only the success path updates the
        // view.
        SocketNetCommand sc = new SocketNetCommand(22203, DebusSuccess, null);
        sc.AddField("workerId", mWorkerUId);
        sc.AddField("equipId", mEquipInfo.equipId);
        SocketDelayManager.Instance.SendDelay(sc, true);
        return;
    }

    private void OnEventReplace(GameObject go)
    {
        if (!isCanClick)
        {
            return;
        }
        int freeTime = GlobalConfig.GetInstance().refreshEquipAttrFreeCount;
        int currentTime = PlayerInfo.GetInstance().GetReplaceEquipAttrFreeCounts();
        
        KnapsackItem item = new KnapsackItem();
        // The cost is zero while free uses remain; otherwise it is the coin price for the item's
        // quality, taken from the same table Refresh displays.
        item.Init(KnapsackType.Coin, currentTime >= freeTime ? GlobalConfig.GetInstance().refreshEquipAttrCoinCost[(int)mEquipConfig.Quiality - 1] : 0);

        // CallRefreshEquip is passed as the callback that sends the re-roll request.
        KnapsackManager.GetInstance().IsItemEnough(item, true, CallRefreshEquip);
    }

    private void CallRefreshEquip(GameObject go)
    {
        SocketNetCommand sc = new SocketNetCommand(22201, ResetSuccess, ReplaceAttrFail);
        sc.AddField("workerId", mWorkerUId);
        sc.AddField("equipId", mEquipInfo.equipId);
        sc.AddField("index", mSelectIndex);
        SocketDelayManager.Instance.SendDelay(sc, true);
    }

    private void ResetSuccess(JsonValue json)
    {
        // Locks the panel before the reply is applied, so its buttons stop responding from here
        // on.
        isCanClick = false;
        MainLineManager.GetInstance().AddMainLineValue(3);

        //json 把重置的那条属性加入其中
        KnapsackManager.GetInstance().ProcessCurrency(json, true);

        // The server's free-use count replaces the local one, so the next Refresh shows the
        // updated free count or price.
        PlayerInfo.GetInstance().setReplaceEquipAttrFreeCounts(json.Get("refreshedEquipAttrFreeCount").GetInt()) ;

        JsonValue obj = json.Get("updateWorker").Get("equipInfo");

        if (!obj.IsNull())
        {
            for (int i = 0; i < obj.GetLength(); i++)
            {
                JsonValue item = obj.Get(i);

                string equipId = item.Get("equipId").GetString();

                // The reply may list several items; only the one shown here is updated, and the
                // scan stops at it.
                if (string.Equals(mEquipInfo.equipId, equipId))
                {
                    mEquipInfo.addAttr(item.Get("attrInfo"));
                    ClerkInfo clerkInfo = ClerkManager.GetInstance().GetClerkInfo(mWorkerUId);
                    if (clerkInfo != null)
                    {
                        // Extra stats are recomputed after the new attribute is added, and energy
                        // and mood are taken from the reply.
                        clerkInfo.InitExtraAtt();
						clerkInfo.energy = json.Get("updateWorker").Get("energy").GetInt();
						clerkInfo.mood.current = json.Get("updateWorker").Get("mood").GetInt();
                    }

                    BJDebug.Log("-----------重置装备属性条----------------");

                    Refresh(null,null,true);
                    break;
                }
            }
        }
    }

    private void ReplaceAttrFail(JsonValue json)
    {
        WeakTip.CreateTip(json.Get("er").GetString());
    }

    private void DebusSuccess(JsonValue json)
    {
		ClerkInfo workerInfo = ClerkManager.GetInstance().GetClerkInfo(mWorkerUId);
        KnapsackManager.GetInstance().ProcessCurrency(json,false);
        // The item is taken off the clerk, and energy and mood are reset from the server reply
        // before the parent view redraws.
        workerInfo.removeEquip(mEquipInfo);

		workerInfo.energy = json.Get("updateWorker").Get("energy").GetInt();
		workerInfo.mood.current = json.Get("updateWorker").Get("mood").GetInt();

        rootParent.RefreshClerkInfo(workerInfo);
        rootParent.RefreshItemRedPoint();
        End();
    }

    public void SetSelect(int index)
    {
        mSelectIndex = index;
        BJDebug.Log("--------------选中-----------------" + mSelectIndex);
    }
    #endregion

    private void End()
    {
        // Drops the event subscription made in InitAttInfo before the panel is closed.
        EventNotificationCenter.GetInstance().RemoveListener("mainline_complete_tip", ShowComplete);
        gameObject.GetComponent<UIComponent>().End();
    }
}
