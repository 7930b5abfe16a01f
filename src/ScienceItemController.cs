/*
 * Drives one technology slot in the science panel. Refrash stores the config and looks up the next
 * level. If the player has reached the unlock level, it shows either the upgrade cost or an unlock
 * hint and starts ClipPanel; otherwise the slot hides itself. While the stored cooldown runs down,
 * ClipPanel shrinks a clipped blue cover and updates a timer label each second. A click during a
 * cooldown offers a diamond speed-up; otherwise it opens the upgrade dialog. Both the manager's
 * upgrade event and a successful speed-up run Refrash again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScienceItemController : MonoBehaviour {
	//蓝色遮罩
	public Transform blueCover;
	//黑色遮罩
	public Transform blackCocer;
	//蓝色背景Panel
	public UISprite blueCoverBg;
	//图标名字
	public UILabel iconNameLab;
	//满足升级条件提示
	public UILabel clearHintLab;
	public Transform clearHintTrm;
	//升级消耗预览
	public KnapsackItemController costItem;
	//信息按钮
	public GameObject infoBtn;

	//图标
	public UISprite spriteIcon;

	//冷却时间
	public UILabel cdTimeLab;

	//提示信息
	public GameObject tips;

	public TechnologyConfig _Config;
	/// <summary>
	/// Config for level + 1 from GetTechConfig; when it is null, Refrash hides the cost and hints
	/// and OnUpgradeClick goes straight to UpgradeController.
	/// </summary>
	TechnologyConfig UpGradeCfg;
	/// <summary>
	/// Set while ClipPanel sees remaining cooldown; OnUpgradeClick then offers a speed-up instead
	/// of an upgrade.
	/// </summary>
	private bool isUpgrade;

	//加速单位：
	private int techSpeedUpCostUnit;

	/// <summary>
	/// Remaining cooldown (end time minus GameManager's current time), refreshed each second by
	/// ClipPanel and read by both speed-up price calculations.
	/// </summary>
	private long cdTime;

	private Coroutine clipRoutine;

	void Awake(){
		_Config = null;
		UIEventListener.Get(gameObject).onClick = OnUpgradeClick;
		UIEventListener.Get(infoBtn).onClick = OnInfoClick;
		// Subscribed here and removed in OnDestroy, so a destroyed slot no longer receives upgrade
		// events.
		TechnologyManager.GetInstance().OnUpgradeEvent += OnUpgrade;

		blueCover.gameObject.SetActive(false);
		blackCocer.gameObject.SetActive(true);
		tips.SetActive(false);
		costItem.gameObject.SetActive(false);
		clearHintTrm.gameObject.SetActive(false);
		techSpeedUpCostUnit = GlobalConfig.GetInstance().technologySpeedUpMoneyCostUnit;
	}

	public void Refrash(TechnologyConfig config){
        _Config = config;
        
		spriteIcon.spriteName = ((int)_Config.id).ToString();
        spriteIcon.MakePixelPerfect();
		//获取升级配置
		UpGradeCfg = TechnologyManager.GetInstance().GetTechConfig(config.id,config.level +1);
		//图标名字
		iconNameLab.text = GlobalFormat.GetScienceName((int)_Config.id);
        if (PlayerInfo.GetInstance().GetLevel() >= _Config.unlockLevel)
        {
            blackCocer.gameObject.SetActive(false);
            tips.SetActive(true);
            costItem.gameObject.SetActive(true);
            if (UpGradeCfg != null && UpGradeCfg.costInfo.GetCostItems().Count != 0)
            {
                // Below the next level's unlock level only the hint shows, otherwise cost and tips
                // show; the first cost item is loaded into costItem in both cases.
                var bShowTip = PlayerInfo.GetInstance().GetLevel() < UpGradeCfg.unlockLevel;
                clearHintLab.text = string.Format(LanguageManager.GetInstance().GetText("science_unlock_tip")
                    , UpGradeCfg.unlockLevel);
                clearHintLab.gameObject.SetActive(bShowTip);
                costItem.gameObject.SetActive(!bShowTip);
                tips.SetActive(!bShowTip);
                costItem.Refresh(UpGradeCfg.costInfo.GetCostItems()[0]);
            }
            else
            {
                clearHintTrm.gameObject.SetActive(false);
                costItem.gameObject.SetActive(false);
                tips.SetActive(false);
            }
            // StartCoroutine runs ClipPanel at once up to its first yield, so it hides cost, tips
            // and hint right away; with no cooldown left, it sets them again from UpGradeCfg
            // within this same call.
            OnStartUpgrade();
        }
        else
        {
            gameObject.SetActive(false);
        }
	}

	private void OnInfoClick(GameObject go){
		ScienceInfoController.Create(_Config);
	}

	private void OnUpgradeClick(GameObject go){
		if (isUpgrade) {
			//取整向上
            int num = Mathf.CeilToInt((float)cdTime / techSpeedUpCostUnit);
            KnapsackItem item = new KnapsackItem(KnapsackType.Diamond,num);
            BasicWidgetFactory.GetInstance()
                .CreateConfirmDlg((GameObject ggg) => {
                    // Confirming only checks that diamonds suffice; OnSpeedUp, passed as the
                    // callback, recomputes the price and sends the request.
                    KnapsackManager.GetInstance().IsItemEnough(item, true, OnSpeedUp);
                }, null
                , string.Format(LanguageManager.GetInstance().GetText("science_speed_tips"),
                    GlobalFormat.GetSplash(num.ToString(), GlobalFormat.GetKnapName(102)) ));
			return;
		}
		//小于此时跳出
      
        if (UpGradeCfg != null && PlayerInfo.GetInstance().GetLevel() < UpGradeCfg.unlockLevel)
        {
            // Unsets the slot's toggle, so a click while the next level is locked leaves it
            // unselected.
            gameObject.GetComponent<UIToggle>().value = false;
            return;
        }
		UpgradeController.Create(_Config);
	}

	public void OnSpeedUp(GameObject go){
        //取整向下
        int num = Mathf.FloorToInt((float)cdTime / techSpeedUpCostUnit);

        bool itemEnough = KnapsackManager.GetInstance().IsItemEnough(new KnapsackItem(KnapsackType.Diamond, num), true,
            (GameObject g) => {
            // The server request goes through TechnologyManager, and success comes back in
            // OnSpeedSuess.
            TechnologyManager.GetInstance().OnSpeedScience((int)_Config.id, OnSpeedSuess);
            });

        if (!itemEnough){
            return;
        } 
	}

	private void OnSpeedSuess(){
		if(base.gameObject !=null){
			// The next level's config is stored in the tech info before Refrash reads the current
			// config back, so the slot redraws at the new level.
			TechnologyManager.GetInstance().mTechInfo.UpdateInfo(_Config.id,UpGradeCfg);
            Refrash(TechnologyManager.GetInstance().GetCurTechConfig(_Config.id));

            // 主线任务
            MainLineManager.GetInstance().AddMainLineValue((int)(_Config.id) + 1000);

            isUpgrade = false;
		}
	}

	public void OnUpgrade(int id){
		// Ignores events for other technologies, and any event that arrives before Refrash has set
		// _Config (Awake clears it).
		if(_Config != null && id == (int)_Config.id){
            Refrash(TechnologyManager.GetInstance().GetCurTechConfig(_Config.id));
		}
	}

	private void OnStartUpgrade(){
		blueCover.gameObject.SetActive(true);
		//该协程启动入口
		if (clipRoutine != null) StopCoroutine(clipRoutine);
		clipRoutine = StartCoroutine(ClipPanel());
	}

	IEnumerator ClipPanel(){
		UIPanel panel = blueCover.GetComponent<UIPanel>();
		panel.clipOffset = Vector2.zero;
		// The value from GetCdTime is used as an absolute end time; cdTime is what remains until
		// then.
		var totalTime = TechnologyManager.GetInstance().mTechInfo.GetCdTime(_Config.id);
		cdTime = totalTime- GameManager.GetInstance().GetCurrentTime();
		costItem.gameObject.SetActive(false);
		tips.SetActive(false);
		clearHintLab.gameObject.SetActive(false);
		while(cdTime > 0){
			isUpgrade = true;
			// Shifts the clip down by the elapsed fraction of costTime times the cover height; for
			// example, costTime 100, cdTime 25 and height 200 give -(1 - 0.25) * 200 = -150.
			panel.clipOffset = new Vector2(panel.clipOffset.x,-(1 -(float)cdTime /(float)UpGradeCfg.costTime) * blueCoverBg.height );
			cdTime = totalTime- GameManager.GetInstance().GetCurrentTime();
            cdTimeLab.text = Timer.GetFormatTime(cdTime, true);
			yield return new WaitForSeconds(1);
		}
		// Once the cooldown is over, the three widgets are set from the same next-level unlock
		// check that Refrash uses.
		isUpgrade = false;
		blueCover.gameObject.SetActive(false);
		clearHintLab.gameObject.SetActive(UpGradeCfg != null && PlayerInfo.GetInstance().GetLevel() < UpGradeCfg.unlockLevel);
		costItem.gameObject.SetActive(UpGradeCfg != null && !(PlayerInfo.GetInstance().GetLevel() < UpGradeCfg.unlockLevel));
		tips.SetActive(UpGradeCfg != null && !(PlayerInfo.GetInstance().GetLevel() < UpGradeCfg.unlockLevel));
	}

	void OnDestroy(){
		TechnologyManager.GetInstance().OnUpgradeEvent -= OnUpgrade;
	}
}
