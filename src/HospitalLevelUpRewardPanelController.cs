/*
 * Shows the level-up reward popup for the player's current level. Create instantiates the prefab,
 * and Init plays the level-up sound, hides the reward content and starts a 2.3-second delayed
 * reveal. It then fills the title, button handlers, level text and a grid of reward items,
 * unlocked buildings and unlocked technologies taken from that level's configuration. Rewards are
 * passed to KnapsackManager as soon as the grid is filled. Closing may open the promotion shop or
 * request a social login reward before ending both the content and the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HospitalLevelUpRewardPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/Panel_HospitalLevelUpReward";

    public GameObject levelUpContent;

    /// <summary>
    /// GUI节点
    /// </summary>
    public UILabel title;
    public UILabel levelUpTip;
    public UILabel confirmBtnLabel;
    public GameObject rewardPre;
    public GameObject buildingPre;
    public GameObject technologyPre;
    public UIGrid parent;
    public GameObject closeBtn;
    public GameObject confirmBtn;

    /// <summary>
    /// 数据
    /// </summary>
    private int curLevel;
    /// <summary>
    /// Reward block of the level config; when null, no reward items are listed and ProcessCurrency
    /// is not called.
    /// </summary>
    private RewardInfo rewardInfo_;
    private List<int> unlockBuild = new List<int>();
    private Dictionary<ScienceType, TechInfo> unlockTech = new Dictionary<ScienceType, TechInfo>();
    private List<KnapsackItem> rewardItems = new List<KnapsackItem>();

    public static HospitalLevelUpRewardPanelController Create()
    {
        GameObject obj = GameObject.Instantiate(Resources.Load(GUI_PATH) as GameObject);
        HospitalLevelUpRewardPanelController panel = obj.GetComponent<HospitalLevelUpRewardPanelController>();
        panel.Init();
        return panel;
    }

    private void Init()
    {
        AudioClip clip = Resources.Load<AudioClip>("Audio/sound_effect/sound_levelup");
        Audio2DManager.instance.PlaySound(clip);

        // 初始化界面没有奖励内容
        levelUpContent.SetActive(false);
        // 延时等待升级动画播放完 再弹出奖励界面
        StartCoroutine(DelayShowContent());
        // The content stays hidden but is filled right away, so it is complete by the time the
        // coroutine reveals it.
        InitStaticPart();

        InitData();
        InitReward();
    }

    private IEnumerator DelayShowContent()
    {
        // WaitForSeconds uses scaled time, so the reveal takes longer if Time.timeScale is below
        // 1.
        yield return new WaitForSeconds(2.3f);

        levelUpContent.SetActive(true);
		levelUpContent.GetComponent<NormalOpenAnim>().OnPanelStart();
    }

    private void InitStaticPart()
    {
        title.text = LanguageManager.GetInstance().GetText("level_up");
        confirmBtnLabel.text = LanguageManager.GetInstance().GetText("confirm_lab");
        UIEventListener.Get(closeBtn).onClick = OnClose;
        UIEventListener.Get(confirmBtn).onClick = OnClose;
    }

    private void InitData()
    {
        // The level is read once at open time and kept in curLevel; OnClose uses this stored level
        // for the social reward but reads the live level for the promotion check.
        curLevel = PlayerInfo.GetInstance().GetLevel();
        levelUpTip.text = string.Format(LanguageManager.GetInstance().GetText("hospital_level_up"), curLevel);
        // The config for curLevel is looked up three times, and each lookup must return a config
        // because its members are read directly.
        rewardInfo_ = PlayerInfo.GetInstance().GetLevelConfigByLevel(curLevel).rewardInfo;
        if (rewardInfo_ != null)
            rewardItems = rewardInfo_.GetItems();
        else
            rewardItems.Clear();
        unlockBuild = PlayerInfo.GetInstance().GetLevelConfigByLevel(curLevel).unlockBuilding;
        unlockTech = PlayerInfo.GetInstance().GetLevelConfigByLevel(curLevel).unlockTechnology.configDic;
    }

    private void InitReward()
    {
        // Clearing first ensures the grid holds only the entries added below.
        BJUtility.ClearChild(parent.gameObject);
        for (int i = 0; i < rewardItems.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(parent.gameObject, rewardPre);
            obj.GetComponent<KnapsackItemController>().RefreshAdd(rewardItems[i]);
        }
        // Grid order: reward items first, then unlocked buildings, then technologies in the
        // dictionary's enumeration order.
        for (int i = 0; i < unlockBuild.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(parent.gameObject, buildingPre);
            obj.GetComponent<BuildItemControl>().Init(unlockBuild[i]);
        }
        foreach (KeyValuePair<ScienceType, TechInfo> tech in unlockTech)
        {
            GameObject obj = NGUITools.AddChild(parent.gameObject, technologyPre);
            obj.GetComponent<UnlockTechnologyItemControl>().Init(tech.Value);
        }
        
        // Asks the UIGrid to lay out the new children on its next update.
        parent.repositionNow = true;
        // Rewards are handed to ProcessCurrency when the popup opens, not when the player presses
        // confirm or close.
        if (rewardInfo_ != null)
            KnapsackManager.GetInstance().ProcessCurrency(rewardInfo_, false);
    }

    private void OnClose(GameObject go)
    {
        // Opens the promotion shop only when no promotion has been bought, the level has reached
        // openPromoteGiftLevel and the level is a multiple of 5; with a threshold of 10, levels
        // 10, 15 and 20 qualify but 12 does not.
        if (!ShopManager.GetInstance().IsHaveBuyPromote() && PlayerInfo.GetInstance().GetLevel() >= GlobalConfig.GetInstance().openPromoteGiftLevel && PlayerInfo.GetInstance().GetLevel() % 5 == 0)
        {
            PromoteShopController.Create();
        }
        
        // The social login reward is requested on non-domestic platforms or when IsHaoyou is true,
        // and only when curLevel is 3 or 6.
        if ( !GamePlatform.GetInstance().IsDomesticPlayform() || GamePlatform.GetInstance().IsHaoyou() )
        {
			if (curLevel == 3 || curLevel == 6)
			{
				SocialManager.GetInstance().LoginReward();
			}
        }

        // Close and confirm share this handler; both the content and the panel root are ended.
        levelUpContent.GetComponent<UIComponent>().End();
        GetComponent<UIComponent>().End();
    }
}
