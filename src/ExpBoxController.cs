/*
 * Shows a panel listing the player's clerks of one type, where each row can move experience from
 * the exp box to its clerk. Create checks the unlock level, instantiates the prefab and calls
 * Init. Init wires the tabs and keeps the box's experience label current through the
 * "exp_box_value" broadcast. A tab switch sorts that type's clerks and lays them out with a pool
 * of row controllers; rows are reused across tabs and hidden when surplus. OnDestroy unhooks the
 * broadcast and every pooled row's clerk listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExpBoxController : MonoBehaviour
{
    public UILabel titleLabel;
    public GameObject tabDoctor;
    public GameObject tabNurse;
    public GameObject tabCleaner;
    public GameObject closeBt;
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject preItem;
    public UILabel notTypeClerk;
    public UILabel expLabel;

    private List<ExpBoxItemController> cacheItem = new List<ExpBoxItemController>();

    private const string PANEL_PREFAB_PATH = "GuiPrefab/Panel_ExpBox";

    private int cacheIndex;

    private ClerkType tabState;
    /// <summary>
    /// Below the exp center's open level this shows a tip with the required level and returns null,
    /// so callers must allow for a null result.
    /// </summary>
    public static ExpBoxController Create()
    {
        BuildingFuncTipController.instance.HideTip(FixBuildingType.EXPCenter);
        int unlockLevelLimit = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.EXPCenter).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < unlockLevelLimit)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), unlockLevelLimit, GlobalFormat.GetBuildingName(-15)));
            return null;
        }
        var panel = Instantiate(Resources.Load(PANEL_PREFAB_PATH)) as GameObject;
        panel.SetParent(UIManager.GetInstance().GetUIAnchor());
        var panelScript = panel.GetComponent<ExpBoxController>();
        panelScript.Init();
        return panelScript;
    }

    private void Init()
    {
        // The template row stays inactive; every row is cloned from it.
        preItem.SetActive(false);
        titleLabel.text = LanguageManager.GetInstance().GetText("exp_box_title");
        notTypeClerk.text = LanguageManager.GetInstance().GetText("not_type_clerk");
        UIEventListener.Get(tabDoctor).onClick = OnEventTabDoctor;
        UIEventListener.Get(tabNurse).onClick = OnEventTabNurse;
        UIEventListener.Get(tabCleaner).onClick = OnEventTabCleaner;
        UIEventListener.Get(closeBt).onClick = OnEventColse;
        // The label is filled once from the cached value here, then kept current by the listener
        // added next.
        expLabel.text = DonateExpManager.GetInstance().GetCurExpBoxExps().ToString();
        EventNotificationCenter.GetInstance().AddListener<int>("exp_box_value", UpdateExpValue);
        OnEventTabDoctor(null);
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<int>("exp_box_value", UpdateExpValue);
        // Rows listen on clerk records that outlive this panel, so each row unhooks here.
        for (var i = 0; i < cacheItem.Count; i++)
        {
            cacheItem[i].ClearClerkInfoListener();
        }
    }

    private void OnEventColse(GameObject go)
    {
        gameObject.GetComponent<UIComponent>().End();
    }

    private void OnEventTabDoctor(GameObject go)
    {
        // Clicking the tab that is already active does nothing, so the list isn't rebuilt.
        if (tabState == ClerkType.Doctor) return;
        tabState = ClerkType.Doctor;
        SwitchTab(ClerkType.Doctor);
    }

    private void OnEventTabNurse(GameObject go)
    {
        if (tabState == ClerkType.Nurse) return;
        tabState = ClerkType.Nurse;
        SwitchTab(ClerkType.Nurse);
    }

    private void OnEventTabCleaner(GameObject go)
    {
        if (tabState == ClerkType.Cleaner) return;
        tabState = ClerkType.Cleaner;
        SwitchTab(ClerkType.Cleaner);
    }

    private void SwitchTab(ClerkType type)
    {
        // Rewinds the pool cursor; CreateItem advances it by one for each clerk.
        cacheIndex = 0;
        List<ClerkInfo> info = getClerkDataOfType(type);
        // Lower level comes first. At equal level, higher total ability (base plus extra) comes
        // first, then higher total effectiveness. Example: two level-3 clerks with ability 10+2
        // and 8+5 are ordered with the 13 first.
        info.Sort((a, b) =>
                  {
                      if (a.level != b.level)
                      {
                          return a.level - b.level;
                      }
                      int leechA = a.ability + a.extraAbility;
                      int leechB = b.ability + b.extraAbility;
                      if (leechA != leechB)
                      {
                          return leechB - leechA;
                      }
                      int effA = a.effective + a.extraEffective;
                      int effB = b.effective + b.extraEffective;
                      return effB - effA;
                  });
        for (var i = 0; i < info.Count; i++)
        {
            CreateItem(info[i]);
        }
        if (info.Count == 0)
        {
            notTypeClerk.gameObject.SetActive(true);
        }
        else
        {
            notTypeClerk.gameObject.SetActive(false);
        }
        // Example: the pool holds 5 rows and the new tab has 3 clerks. Rows 0–2 are refilled and
        // rows 3–4 are hidden.
        HideUnUseCacheItem();
        // Repositions after activation so hidden rows leave no gaps, then scrolls the view back to
        // its start.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    private List<ClerkInfo> getClerkDataOfType(ClerkType type)
    {
        List<ClerkInfo> list = ClerkManager.GetInstance().GetClerkInfoList(type);
        return list;
    }

    void CreateItem(ClerkInfo config)
    {
        ExpBoxItemController item;
        // Reuses a pooled row while any remain, and only instantiates when the pool is exhausted.
        if (cacheIndex < cacheItem.Count)
        {
            item = cacheItem[cacheIndex];
            item.Refresh(config);
            cacheIndex++;
        }
        else
        {
            item = ExpBoxItemController.Create(preItem, grid.gameObject, config);
            cacheItem.Add(item);
            cacheIndex++;
        }
        item.gameObject.SetActive(true);
    }

    void HideUnUseCacheItem()
    {
        for (var i = cacheIndex; i < cacheItem.Count; i++)
        {
            cacheItem[i].gameObject.SetActive(false);
        }
    }

    private void UpdateExpValue(int expValue)
    {
        expLabel.text = expValue.ToString();
    }
}
