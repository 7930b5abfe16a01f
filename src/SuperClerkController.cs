/*
 * Drives the elite staff recruiting panel, which works together with the map scene. Create checks
 * the player level, opens the panel and calls Init, which zooms the map, brings the unrecruited
 * elite staff forward, selects one and binds the hire button and the click catcher. Selecting a
 * staff member fills the panel from its config and computes the price, and hiring checks capacity,
 * gifts and the diamond balance before it sends a network request. A successful reply registers
 * the staff member and moves on to the next one, and OnClose undoes the scene changes and ends the
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;

/// <summary>
/// 精英医生招募器
/// </summary>
public class SuperClerkController : MonoBehaviour
{
    const string PREFAB_PATH = "GuiPrefab/Panel_SuperClerk";

    /// <summary>
    /// Set by Create to the last panel it opened; the setter is private.
    /// </summary>
    public static SuperClerkController instance { private set; get; }

    #region static func
    public static SuperClerkController Create()
    {
        // While the player is below the recruiting room's open level, this returns null with a tip
        // and does not load the prefab.
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.RecruitingRoom).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openLevel)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), openLevel, GlobalFormat.GetBuildingName(-11, false)));
            return null;
        }
        GameObject instance = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(instance, UIManager.GetInstance().GetUIAnchor());

        // Listeners get true here and false from OnClose.
        EventNotificationCenter.GetInstance().Broadcast("open_superelite_panel", true);

        SuperClerkController controller = instance.GetComponent<SuperClerkController>();
        controller.Init();
        SuperClerkController.instance = controller;

        return controller;
    }
    #endregion

    #region Fix UI
    /// <summary>小标题内容初始化</summary>
    public UILabel s_title, s_ability, s_charm, s_effic, s_max_enger;
    /// <summary>等级 名字 技能 特技相关</summary>
    public UILabel s_only_skill, s_special_skill, s_legend;
    /// <summary>日志提示文本</summary>
    public UILabel s_des;
    /// <summary>雇用按钮文本</summary>
    public UILabel s_hireBt, s_done_hireBt;

    private void InitFix()
    {
        LanguageManager lm = LanguageManager.GetInstance();
        s_title.text = lm.GetText("super_clerk");
        s_ability.text = lm.GetText("medical_skill_value_label");
        s_charm.text = lm.GetText("charm_value_label");
        s_effic.text = lm.GetText("efficiency_value_label");
        s_max_enger.text = lm.GetText("max_physical_value_label");
        s_only_skill.text = lm.GetText("mastery") + ":";
        s_special_skill.text = lm.GetText("special_skill") + ":";
        s_legend.text = lm.GetText("legend") + ":";
        s_des.text = lm.GetText("super_clerk_des");
        s_hireBt.text = lm.GetText("hire");
        s_done_hireBt.text = lm.GetText("done_hire");
    }
    #endregion

    #region member
    /// <summary>等级 文本</summary>
    public UILabel levelLab;

    /// <summary>名字 文本</summary>
    public UILabel nameLab;

    /// <summary>能力值 文本</summary>
    public UILabel abilityLab;

    /// <summary>魅力 文本</summary>
    public UILabel charmLab;

    /// <summary>效率 文本</summary>
    public UILabel efficLab;

    /// <summary>最大心情 文本</summary>
    public UILabel maxMoodLab;

    /// <summary>技能 名 文本</summary>
    public UILabel skillNameLab;

    /// <summary>技能 文本</summary>
    public UILabel skillDesLab;

    /// <summary>特技 文本</summary>
    public UILabel roleDesLab;

    /// <summary>专精 GameObject</summary>
    public GameObject onlySkillNode;

    /// <summary>专精 图片</summary>
    public UISprite onlySkillIcon;

    /// <summary>专精 文本</summary>
    public UILabel onlySkillLevel;

    /// <summary>射线接收 GameObject</summary>
    public GameObject rayReciever;

    /// <summary>角色 图片</summary>
    public UISprite roleIcon;

    /// <summary>雇佣 GameObject</summary>
    public GameObject hireBt;

    /// <summary>雇佣 价格域</summary>
    public UILabel priceNum;

    /// <summary>雇佣等级标记 图片</summary>
    public UISprite typeIcon;

    /// <summary>table</summary>
    public UITable hireTable;

    /// <summary>origin价格</summary>
    public UILabel originPrice;

    #endregion

    /// <summary>精英医生信息</summary>
    ClerkConfig _superClerkInfo;
    /// <summary>中间scale修改精英医生对象 显示位置</summary>
    QuavaNix.QuavaNixClerk _clerkObj;
    /// <summary>进来前scale</summary>
    Vector3 _originScale;
    /// <summary>刷新信息候的反馈显示标记</summary>
    bool _objChanged;

    /// <summary>
    /// Price shown on the hire button and checked against the diamond balance; RefreshInfo sets it,
    /// after any discount.
    /// </summary>
    int hirePrice;

    #region Init
    /// <summary>
    /// InitScenePart saves the map scale before changing it. Events are bound last, so the hire and
    /// click handlers run only once a staff member is selected and its price set.
    /// </summary>
    private void Init()
    {
        InitScenePart();
        InitFix();
        int index;
        QuavaNix.QuavaNixClerk obj = ClerkManager.GetInstance().GetDefaultNotRecruitClerk(out index);
        SwitchSuperClerk(obj);
        // The map is focused on the stand slot computed from the index returned with the default
        // staff member.
        QuavaNix.QuavaNixObjManager.instance.FocusObj(_GetStandWorldPosByIndex(index));
        BindEvent();
    }

    private void Update()
    {
        // Once per selection, this waits until the newly selected staff member reaches the
        // StandByDown state, then lights it and plays MoveDown. The && keeps _clerkObj unread
        // while no selection is pending.
        if ( (_objChanged == true) && (_clerkObj.animCtrl.currentState == QuavaNix.Anim2DState.StandByDown))
        {
            _clerkObj.bottomLight.SetActive(true);
            _clerkObj.animCtrl.ChangeState(QuavaNix.Anim2DState.MoveDown, false);
            _objChanged = false;
        }
    }
    #endregion

    #region switch super
    private void SwitchSuperClerk(QuavaNix.QuavaNixClerk obj)
    {
        if (_clerkObj != null)
        {
            //回收参数到 原始状态
            _clerkObj.bottomLight.SetActive(false);
            _clerkObj.animCtrl.ChangeState(QuavaNix.Anim2DState.StandByDown, false);
        }

        _clerkObj = obj;
        ClerkConfig superClerkInfo = ClerkManager.GetInstance().GetSuperClerkConfig(obj.objType);
        RefreshInfo(superClerkInfo);
        // Update picks this flag up to play the new selection's animation.
        _objChanged = true;
    }
    #endregion

    #region refresh info fun
    /// <summary>
    /// 刷新 精英医生 页面 信息展示
    /// </summary>
    void RefreshInfo(ClerkConfig superClerkInfo)
    {
        _superClerkInfo = superClerkInfo;

        levelLab.text = superClerkInfo.initLevel.ToString();
        abilityLab.text = superClerkInfo.initAbility.ToString();
        charmLab.text = superClerkInfo.charm.ToString();
        efficLab.text = superClerkInfo.initEffective.ToString();
        maxMoodLab.text = superClerkInfo.maxEnergy.ToString();
        roleIcon.spriteName = ((int)superClerkInfo.quavaNixType).ToString();
        roleIcon.MakePixelPerfect();
        // Only the first entry of nameRand is used for the displayed name; the skill and
        // description keys use the config id.
        nameLab.text = LanguageManager.GetInstance().GetText("clerk_name_" + superClerkInfo.nameRand[0]);
        skillNameLab.text = LanguageManager.GetInstance().GetText("clerk_skill_" + superClerkInfo.id);
        skillDesLab.text = LanguageManager.GetInstance().GetText("clerk_skill_desc_" + superClerkInfo.id);
        roleDesLab.text = LanguageManager.GetInstance().GetText("clerk_des_" + superClerkInfo.id);

        // With the discount the shown price is rounded up: a base of 100 and an effect of 0.333
        // give 33.3, so 34, and the base price is shown separately. Both branches ask the table to
        // reposition because the row's layout changes.
        if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.SuperClerkDiscount))
        {
            int fisrtcurrencyNum = superClerkInfo.GetFistCostInfo().num;
            float eff = ActivityManager.GetInstance().GetEffect(ActivityEffectType.SuperClerkDiscount).effectValue;
            originPrice.text = string.Format(LanguageManager.GetInstance().GetText("super_clerk_origin_price_tip"), fisrtcurrencyNum);
            hirePrice = Mathf.CeilToInt(fisrtcurrencyNum * eff);
            priceNum.text = hirePrice.ToString();
            originPrice.gameObject.SetActive(true);
            hireTable.repositionNow = true;
        }
        else
        {
            originPrice.gameObject.SetActive(false);
            hirePrice = superClerkInfo.GetFistCostInfo().num;
            priceNum.text = hirePrice.ToString();
            hireTable.repositionNow = true;
        }

        List<MasteryItem> skillList = _superClerkInfo.initSkillInfo.GetMasteryInfoIsArr();

        // Only the first mastery entry is shown; an empty list hides the whole mastery node.
        if (skillList.Count <=0)
        {
            onlySkillNode.SetActive(false);
        }
        else
        {
            onlySkillNode.SetActive(true);
            onlySkillIcon.spriteName = (int)skillList[0].buildId + string.Empty;
            onlySkillLevel.text = skillList[0].level + string.Empty;
        }

        // Staff types other than Doctor, Nurse and Cleaner keep this default icon.
        string typeName = "GY-Staff";
        switch (superClerkInfo.type)
        {
            case ClerkType.Doctor:
                typeName = "GY-doctor";
                break;
            case ClerkType.Nurse:
                typeName = "GY-nurse";
                break;
            case ClerkType.Cleaner:
                typeName = "GY-Cleaner";
                break;
        }

        typeIcon.spriteName = typeName;
        typeIcon.MakePixelPerfect();
        typeIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
    }
    #endregion

    #region event
    private void BindEvent()
    {
        UIEventListener.Get(hireBt).onClick = OnHireBt;
        UIEventListener.Get(rayReciever).onClick = OnRayShoot;
    }

    private void OnHireBt(GameObject go)
    {
        // The checks run in order: staff capacity, an outstanding gift of this staff member, then
        // diamonds. Only the first failing check reacts.
        if (ClerkManager.GetInstance().GetMyTotalClerkNum() >= PlayerInfo.GetInstance().GetCurrentMaxWorkerNum())
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("worker_num_max"), true);
            return;
        }

        if (IsHaveGift(_superClerkInfo.id))
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("worker_have_gift"), true);
            return;
        }

        if (KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond) < hirePrice)
        {
            // A shortfall opens the diamond shop preset to the missing amount: a price of 75 with
            // 60 diamonds asks for 15.
            int tempValue = hirePrice - KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond);
            KnapsackItem temp = new KnapsackItem(KnapsackType.Diamond, tempValue);
            DiamondShopController.Create(true, temp, null);
        }
        else
        {
            // Nothing is deducted here; RecruitSuccess applies the currency change from the server
            // reply.
            SocketNetCommand command = new SocketNetCommand((short)22103, RecruitSuccess, RecruitFail);
            command.AddField("configId", _superClerkInfo.id);
            SocketDelayManager.Instance.SendDelay(command, true);
        }
    }

    private void RecruitSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        // The reply's addWorker entry initialises the selected map object, which is then
        // registered as an owned staff member.
        ClerkInfo config = _clerkObj.InitMyInfo(json.Get("addWorker"));
        ClerkManager.GetInstance().CreateAClerk(config);

        MainLineManager.GetInstance().AddMainLineValue(10);

        BoxCollider collider = _clerkObj.gameObject.GetComponent<BoxCollider>();

        // Removing the collider at once takes the hired staff member out of the raycasts
        // OnRayShoot uses to pick candidates.
        DestroyImmediate(collider);
        _clerkObj.Down();
        _clerkObj.mainAI.Terminate();
        ClerkManager.GetInstance().RecruitEliteSuccess(_clerkObj);

        OverviewManager.GetInstance().CallRecruit(config.uId, config.nameKey, GameManager.GetInstance().GetCurrentTime());

        // When no unrecruited elite is left, the panel closes and skips the promotion check and
        // the switch below.
        if (ClerkManager.GetInstance().GetNotRecruitEliteCount() == 0)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("have_recruit_all"), true);
            OnClose();
            return;
        }

        if (WorkerSaleManager.GetInstance().IsHavePromote())
        {
            PromoteInfo promoteInfo = WorkerSaleManager.GetInstance().GetPromoteInfo();

            // A running promotion ends when it was for the staff config just hired.
            if (config.config.id == promoteInfo.goodType)
            {
                WorkerSaleManager.GetInstance().EndPromote();
            }
        }

        //精英医生 招募完成后切换
        SwitchSuperClerk(ClerkManager.GetInstance().GetFirstNotRecruitClerk());
        // The first remaining unrecruited staff member is both selected and followed.
        QuavaNix.QuavaNixObjManager.instance.RegisterFollowTarget(ClerkManager.GetInstance().GetFirstNotRecruitClerk());
        ClerkManager.GetInstance().AskEliteClerkMoveForChoose(true);
    }

    private void RecruitFail(JsonValue json)
    {
        
        // The same tip is shown whatever the failure reply contains.
        WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("recruit_full"));
    }

    private void OnRayShoot(GameObject go)
    {
        Ray ray = QuavaNixObjManager.instance.mapCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Hitting any object with a QuavaNixClerk component switches the selection; a miss or any
        // other hit closes the panel.
        if (Physics.Raycast(ray, out hit))
        {
            QuavaNix.QuavaNixClerk obj = hit.transform.GetComponent<QuavaNix.QuavaNixClerk>();
            if (obj != null)
            {
                SwitchSuperClerk(obj);
                QuavaNixObjManager.instance.RegisterFollowTarget(obj);
                return;
            }
        }
        OnClose();
    }
    #endregion

    #region Open Close
    public void InitScenePart()
    {
        // The current map scale is saved so OnClose can restore it.
        _originScale = QuavaNix.QuavaNixObjManager.instance.transform.localScale;
        ClerkManager.GetInstance().AskEliteClerkMoveForChoose(false);
        QuavaNix.QuavaNixObjManager.instance.ScaleTo(new Vector3(1.7f, 0));
    }

    public void OnClose()
    {
        EventNotificationCenter.GetInstance().Broadcast("open_superelite_panel", false);
        //收缩关闭逻辑
        _clerkObj.bottomLight.SetActive(false);
        // Restores the scale saved in InitScenePart; then the staff return, following is released
        // and the panel component ends.
        QuavaNix.QuavaNixObjManager.instance.ScaleTo(_originScale);
        ClerkManager.GetInstance().AskEliteClerkReturnToBornPos();
        QuavaNix.QuavaNixObjManager.instance.ReleaseFollowTarget();
        GetComponent<UIComponent>().End();
    }
    #endregion

    #region Tool fun
    Vector3 _GetStandWorldPosByIndex(int index)
    {
        // Stand slots run down from the assistObj grid position in steps of 3 cells, with the last
        // index at the top. With 4 unrecruited and index 0 the offset is 9 cells down, and with
        // index 3 there is none. The result is the converted local position plus objParent's local
        // position.
        Vector3 topPos = QuavaNixUtility.GetObjLocalPos(QuavaNix.QuavaNixObjManager.instance.assistObj.gridPos + (Vector2.down * (ClerkManager.GetInstance().GetNotRecruitEliteNum() - index -1) * 3));
        return topPos + QuavaNix.QuavaNixObjManager.instance.objParent.localPosition;
    }

    public bool IsHaveGift(int configId)
    {
        GiftInfo giftInfo = ShopManager.GetInstance().GetGiftInfo();

        // No gift info means no gift is held.
        if (giftInfo == null)
        {
            return false;
        }

        // Only the first reward item is checked: a reward type of 400000 plus a config id matches
        // that id, so 400007 matches 7.
        int reward = (int)(giftInfo.reward.GetItems()[0].type) - 400000;
        return configId == reward;
    }
    #endregion
}
