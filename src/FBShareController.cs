/*
 * Shows a share prompt for a challenge or emergency event and carries out the share. Create
 * instantiates the prefab. Awake runs during that instantiation, records the static instance and
 * wires both buttons; Init then fills the texts, the reward status and the reward icon. Either
 * button first runs the caller's end delegate, if one was given, then ends the panel. The static
 * instance points at the most recently awakened panel and is cleared when a panel is destroyed.
 */
using UnityEngine;

public class FBShareController: MonoBehaviour {

    private const string PREFAB_PATH = "GuiPrefab/Panel_FbShare";
    public UILabel shareTipsLab = null;
    public UILabel shareTitle = null;
    public UILabel shareBtnLab = null;

    public UILabel shareRewardTips = null;

    public KnapsackItemController rewardItem = null;

    public UILabel shareDescLab = null;
    public GameObject FbShareBtn = null;
    private ShareType curType;
    private string shareMsg;

    private string shareIconName;

    public GameObject CloseBtn = null;

    private SystemDelegate.VoidDelegate endDel = null;

    public static FBShareController instance = null;

    public static FBShareController Create(ShareType Type, SystemDelegate.VoidDelegate EndDel = null)
    {
        GameObject prefab = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
        FBShareController handler = prefab.GetComponent<FBShareController>();
        handler.Init(Type,EndDel);
        return handler;
    }

    void Awake()
    {
        instance = this;
        UIEventListener.Get(FbShareBtn).onClick = OnFBBtn;
        UIEventListener.Get(CloseBtn).onClick = OnEnd;
    }

    private void Init(ShareType Type, SystemDelegate.VoidDelegate EndDel)
    {
        curType = Type;
        endDel = EndDel;
        // For any other ShareType, shareMsg and shareIconName stay null.
        switch(curType)
        {
            case ShareType.Chanllenge:
                shareMsg = LanguageManager.GetInstance().GetText("fb_share_chanllge");
                shareIconName = "challengeShare";
                break;
            case ShareType.Emergency:
                shareMsg = LanguageManager.GetInstance().GetText("fb_share_emergency");
                shareIconName = "emergencyShare";
                break;
        }
        shareTipsLab.text = shareMsg;
        shareTitle.text = LanguageManager.GetInstance().GetText("facebook_share_title");
        shareBtnLab.text = LanguageManager.GetInstance().GetText("facebook_share_btn");

        // A share count of zero means the reward can still be claimed; any other count shows the
        // already-claimed text.
        if(SocialManager.GetInstance().ShareCount == 0)
        {
            shareRewardTips.text = LanguageManager.GetInstance().GetText("facebook_can_get_reward");
        }
        else
        {
            shareRewardTips.text = LanguageManager.GetInstance().GetText("facebook_already_get_reward");
        }
        shareDescLab.text = LanguageManager.GetInstance().GetText("facebook_daily_reward");

        // Only the first entry of the configured share reward is shown; with no configured reward
        // the icon is hidden.
        if(!GlobalConfig.GetInstance().shareReward.IsNull())
        {
            KnapsackItem item = new KnapsackItem();
            item.Init(GlobalConfig.GetInstance().shareReward.Get(0));
            rewardItem.Refresh(item);
        }
        else
        {
            rewardItem.gameObject.SetActive(false);
        }
    }

    public void OnFBBtn(GameObject ob)
    {
        // China servers call WXShare with friend_zone and pass neither shareMsg nor the icon name;
        // other servers share a link built from both.
        if(SessionManager.GetInstance().IsChinaServer())
        {
            SocialManager.GetInstance().WXShare(WXShareType.friend_zone);
        }
        else
        {
            SocialManager.GetInstance().ShareLink(shareMsg,shareIconName);
        }
        if(endDel != null)
        {
            endDel();
        }
        GetComponent<UIComponent>().End(); 
    }   

    public void OnEnd(GameObject ob)
    {
        if(endDel != null)
        {
            endDel();
        }
        GetComponent<UIComponent>().End();
    }

    void OnDestroy()
    {
        instance = null;
    }
}
