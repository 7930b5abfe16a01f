/*
 * Panel for claiming the current shop gift. Create instantiates the prefab and runs Init; Awake
 * runs first and sets the static instance and wires the claim button. Claiming checks the gift's
 * time window and asks ShopManager to grant the gift. On success the items and any recruited
 * worker are applied, and Refresh then shows the next gift or closes the panel when ShopManager
 * returns none.
 */
using UnityEngine;
using QuavaNix;

public class UpdateGiftController : MonoBehaviour 
{
    const string PREFAB_PATH = "GuiPrefab/Panel_UpdateGift";
    public UILabel tips;
    public UILabel tips2;
    public UIButton GetBtn;
    public KnapsackItemController rewardItem;
    public WorkerSaleItem workerReward;
    private GiftInfo curInfo;
    public static UpdateGiftController instance;
    private QuavaNixClerk _clerkObj;

    public static UpdateGiftController Create()
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        UpdateGiftController controller = obj.GetComponent<UpdateGiftController>();
        controller.Init();

        return controller;
    }

    void Awake()
    {
        instance = this;
        EventDelegate.Add(GetBtn.onClick, OnGetGift);
    }

    void Init()
    {
        tips.text = LanguageManager.GetInstance().GetText("gift_tips1");
        tips2.text = LanguageManager.GetInstance().GetText("gift_tips2");
        Refresh();
    }

    public void OnGetGift()
    {
        // An expired gift is not requested; the player sees a tip and the panel closes.
        if (!curInfo.IsActive())
        {
            WeakTip.CreateTip( LanguageManager.GetInstance().GetText("gift_out_of_data"));
            End();
            return;
        }
        ShopManager.GetInstance().GetGift(curInfo.giftId, OnGetSuessFun, null);
    }

    public void OnGetSuessFun(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        MainLineManager.GetInstance().AddMainLineNewEquip(json);
        // The claimed gift is removed before Refresh runs, so Refresh fetches the next one.
        ShopManager.GetInstance().RemoveGift(curInfo.giftId);
        //处理伙伴
        if (!json.Get("addWorker").IsNull())
        {
            // A non-null addWorker recruits a not-yet-recruited clerk of that type. The clerk is
            // set up from the reply, registered, focused, has its AI stopped, is marked as
            // recruited and is logged in the overview with the current time.
            ClerkInfo clerkInfo = new ClerkInfo(json.Get("addWorker"));
            _clerkObj = ClerkManager.GetInstance().GetNotRecruitClerkByType(clerkInfo.config.quavaNixType);
            ClerkInfo myClerkInfo = _clerkObj.InitMyInfo(json.Get("addWorker"));
            ClerkManager.GetInstance().CreateAClerk(myClerkInfo);
            MainLineManager.GetInstance().AddMainLineValue(10);	//10：招募研究员
            _clerkObj.Down();
            QuavaNixObjManager.instance.FocusObj(_clerkObj);
            _clerkObj.mainAI.Terminate();
            ClerkManager.GetInstance().RecruitEliteSuccess(_clerkObj);

            OverviewManager.GetInstance().CallRecruit(myClerkInfo.uId, myClerkInfo.nameKey, GameManager.GetInstance().GetCurrentTime());
        }
        Refresh();
    }

    public void Refresh()
    {
        curInfo = ShopManager.GetInstance().GetGiftInfo();
        if (curInfo == null)
        {
            End();
            return;
        }

        // Only the first reward item is shown. A type above 400000 goes to the worker view with
        // 400000 subtracted, so 400012 passes 12.
        if ((int)curInfo.reward.GetItems()[0].type > 400000)
        {
            rewardItem.gameObject.SetActive(false);
            workerReward.gameObject.SetActive(true);
            workerReward.Refresh((int)curInfo.reward.GetItems()[0].type - 400000 );
        }
        else
        {
            rewardItem.gameObject.SetActive(true);
            workerReward.gameObject.SetActive(false);
            rewardItem.Refresh(curInfo.reward.GetItems()[0], 0, false,KnapsackItemController.NumMod.None, false);
        }

        tips.text = curInfo.giftTitle;
        tips2.text = curInfo.giftDesc;
    }

    void OnDestroy()
    {
        // Clears the static reference so it does not outlive the panel.
        instance = null;
    }

    void End()
    {
        gameObject.GetComponent<UIComponent>().End();
    }
}
