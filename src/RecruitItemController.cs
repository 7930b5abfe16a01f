/*
 * Draws one candidate row of the recruit panel and handles hiring that candidate.
 * PanelRecruitController makes rows through Create and reuses them by calling Refresh with another
 * RecruitData, so Refresh sets every shown value each time. A recruit click passes the parent's
 * fade check, the worker cap and the cost check before CallRecruit sends the request.
 * _RecruitSuccess then updates currency, marks the data hired, closes the parent panel and hands
 * the candidate to ClerkManager and OverviewManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecruitItemController : MonoBehaviour {
    public UISprite headSprite;
    public UILabel lvLab;
    public UILabel nameLab;

    public UITable ysTable;
    public UILabel ysTitle;
    public UILabel ysLab;

    public UITable mlTable;
    public UILabel mlTitle;
    public UILabel mlLab;


    public UITable xlTable;
    public UILabel xlTitle;
    public UILabel xlLab;


    public UITable tiTable;
    public UILabel tiTitle;
    public UILabel tiLab;

    public UILabel recruitBtnLabel;
    public UILabel hasRecruitedBtnLabel;
    public UISprite priceIcon;
    public UILabel priceLab;
    public GameObject recruitBtn;
    public GameObject hasRecruited;

    public GameObject skill;
    public UISprite skillBuildIcon;
    public UILabel skillLevel;
	private PanelRecruitController _parentCtrl;

    /// <summary>
    /// Same object as the entry in the parent's _dataCache, so changes made here show there.
    /// </summary>
    private PanelRecruitController.RecruitData _data;
    /// <summary>
    /// Game time when the recruit request was sent, later passed to OverviewManager.
    /// </summary>
    private long operaTime;

    public List<MasteryItem> skillList = new List<MasteryItem>();


    /// <summary>
    /// The template is switched on before copying so the copy starts active, then switched off
    /// again so the template itself stays hidden.
    /// </summary>
    public static RecruitItemController Create(GameObject preItem, GameObject parent, PanelRecruitController parentCtrl, PanelRecruitController.RecruitData data) {
        preItem.SetActive(true);
        GameObject go = UnityEngine.GameObject.Instantiate(preItem) as GameObject;
        NGUIUtility.SetParent(go, parent);
        RecruitItemController comp = go.GetComponent<RecruitItemController>();
        comp._parentCtrl = parentCtrl;
        comp._Init(data);
        preItem.SetActive(false);
        return comp;
    }


    public void Refresh(PanelRecruitController.RecruitData data) {
        _data = data;

        headSprite.spriteName = data.info.config.icon.ToString();
        headSprite.MakePixelPerfect();
        lvLab.text = data.info.level.ToString();
        nameLab.text = data.info.name;

        ysLab.text = data.info.ability.ToString();
        mlLab.text = data.info.charm.ToString();
        xlLab.text = data.info.effective + "%";
        // The int cast drops any fraction of energy.
        tiLab.text = ((int)data.info.energy).ToString();
        // 显示技能
        skillList = data.info.skillInfo.GetMasteryInfoIsArr();
        // Only the first mastery entry is shown; an empty list hides the skill block.
        if (skillList.Count > 0)
        {
            skill.SetActive(true);
            skillBuildIcon.spriteName = ((int)skillList[0].buildId).ToString();
            skillLevel.text = skillList[0].level.ToString();
        }
        else {
            skill.SetActive(false);
        }
        // The icon sprite depends only on whether the first cost is Coin; priceLab shows that same
        // first cost's amount.
        priceIcon.spriteName = data.info.config.GetFistCostInfo().type == KnapsackType.Coin ? "101" : "102";
        priceIcon.MakePixelPerfect();
        priceLab.text = data.info.config.GetFistCostInfo().num.ToString();

        // Exactly one of the two buttons is shown, chosen by isRecruit.
        recruitBtn.SetActive(!data.isRecruit);
        hasRecruited.SetActive(data.isRecruit);


        // Label text changes on each refresh, so the four tables lay themselves out again.
        mlTable.repositionNow = true;
        tiTable.repositionNow = true;
        xlTable.repositionNow = true;
        ysTable.repositionNow = true;

    }
    public void _Init(PanelRecruitController.RecruitData data) {
        _InitStaticPart();
        _BindEvent();
        Refresh(data);
    }
    void _InitStaticPart() {
        ysTitle.text = LanguageManager.GetInstance().GetText("medical_skill_value_label");
        mlTitle.text = LanguageManager.GetInstance().GetText("charm_value_label");
        xlTitle.text = LanguageManager.GetInstance().GetText("efficiency_value_label");
        tiTitle.text = LanguageManager.GetInstance().GetText("max_physical_value_label");

        recruitBtnLabel.text = LanguageManager.GetInstance().GetText("recruit_label");
        hasRecruitedBtnLabel.text = LanguageManager.GetInstance().GetText("has_recruit_label");
    }
    void _BindEvent() {
        UIEventListener.Get(recruitBtn).onClick = OnRecruitClick;
    }
    public void OnRecruitClick(GameObject go) {
		// Clicks are ignored while the parent's list is fading in.
		if(_parentCtrl.isAnim){
			return;
		}
        // Blocked once the cap is reached, e.g. 10 clerks with a maximum of 10.
        if( ClerkManager.GetInstance().GetMyTotalClerkNum() >= PlayerInfo.GetInstance().GetCurrentMaxWorkerNum() ) {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("worker_num_max"), true);
            return;
        }
        // This method sends nothing itself; CallRecruit runs only through the callback given to
        // IsItemEnough.
        if(!KnapsackManager.GetInstance().IsItemEnough(_data.info.config.GetFistCostInfo(), true, (GameObject g) => { CallRecruit(); })) {
            return;
        }
    }

    // 呼叫员工
    private void CallRecruit() {
        operaTime = GameManager.GetInstance().GetCurrentTime();
		SocketNetCommand netCmd = new SocketNetCommand(22102, _RecruitSuccess);
        netCmd.AddField("workerId", _data.info.uId);
        netCmd.AddField("type", (int)_data.info.config.type);
		SocketDelayManager.Instance.SendDelay(netCmd);
    }
	public void _RecruitSuccess(JsonValue json) {
        // Steps run in this order: currency, hired flag, closing the parent panel, creating the
        // clerk, then notifying OverviewManager with the send time.
        KnapsackManager.GetInstance().ProcessCurrency(json);
        _data.isRecruit = true;
        _parentCtrl.OnClose();
        ClerkManager.GetInstance().CreateAClerk(_data.info.config.quavaNixType, _data.info);
        OverviewManager.GetInstance().CallRecruit(_data.info.uId, _data.info.nameKey, operaTime);
    }
}
