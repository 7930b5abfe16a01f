/*
 * Owns the main screen's two progress bars for the coin and exp boxes, and the one-second timer
 * that makes both boxes accrue. Awake registers the first instance as the singleton and hides each
 * bar until the player reaches its building's open level. It then sets the starting fills from
 * DonateExpManager and subscribes to level-up and value broadcasts. Each tick recomputes the
 * unlocked boxes, and their broadcasts come back to UpdataDonate and UpdataExpBox, which redraw
 * the fills. Tapping the coin bar collects coins from the server; tapping the exp bar opens the
 * exp box panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuavaNix;

public class ExpBoxTimerManager : MonoBehaviour
{
    public QuavaNixCustomClick donateProgressBar;
    public Image donateImage;

    public QuavaNixCustomClick expBoxProgressBar;
    public Image expExpImage;

    private static ExpBoxTimerManager instance;

    public static ExpBoxTimerManager GetInstance()
    {
        return instance;
    }

    #region Unity API
    private void Awake()
    {
        //singleton pattern
        if (instance == null)
        {
            // A later copy doesn't replace the first, though it still runs its own timer and
            // listeners below.
            instance = this;
        }

        // The timer runs on this component, so it lives only as long as this object runs
        // coroutines.
        StartCoroutine(TimerUpdateExpBox());

        if (PlayerInfo.GetInstance().GetLevel() < BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MoneyBox).openLevel_)
        {
            donateProgressBar.gameObject.SetActive(false);
            // The listener stays until ShowDonateBar sees the required level reached.
            EventNotificationCenter.GetInstance().AddListener("upgrade_level", ShowDonateBar);
        }
        else
        {
            donateProgressBar.gameObject.SetActive(true);
        }

        if (PlayerInfo.GetInstance().GetLevel() < BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.EXPCenter).openLevel_)
        {
            expBoxProgressBar.gameObject.SetActive(false);
            EventNotificationCenter.GetInstance().AddListener("upgrade_level", ShowExpBar);
        }
        else
        {
            expBoxProgressBar.gameObject.SetActive(true);
        }

        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        // Fill is the stored amount over the current level's limit; for example, 30 of 120 gives
        // 0.25. A config row for the current level must exist.
        donateImage.fillAmount = 1.0f * donateExpManager.GetCurDonateExps() / donateExpManager.GetDonateBoxConfig(donateExpManager.GetCurDonateLevel()).produceLimit;
        donateProgressBar.onClick = OnEventDonate;

        expExpImage.fillAmount = 1.0f * donateExpManager.GetCurExpBoxExps() / donateExpManager.GetExpBoxConfig(donateExpManager.GetCurExpBoxLevel()).produceLimit;
        expBoxProgressBar.onClick = OnEventExpBox;
        EventNotificationCenter.GetInstance().AddListener<int>("donate_value", UpdataDonate);
        EventNotificationCenter.GetInstance().AddListener<int>("exp_box_value", UpdataExpBox);
    }

    private void OnDestroy()
    {
        // The bars go with the main scene (a visit, a reload), and their listeners with them.
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", ShowDonateBar);
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", ShowExpBar);
        EventNotificationCenter.GetInstance().RemoveListener<int>("donate_value", UpdataDonate);
        EventNotificationCenter.GetInstance().RemoveListener<int>("exp_box_value", UpdataExpBox);
    }
    #endregion



    private void ShowDonateBar()
    {
        if (PlayerInfo.GetInstance().GetLevel() >= BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MoneyBox).openLevel_)
        {
            // Unsubscribes itself once the bar is shown, so later level-ups no longer reach it.
            EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", ShowDonateBar);
            donateProgressBar.gameObject.SetActive(true);
        }
    }

    private void ShowExpBar()
    {
        if (PlayerInfo.GetInstance().GetLevel() >= BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.EXPCenter).openLevel_)
        {
            EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", ShowExpBar);
            expBoxProgressBar.gameObject.SetActive(true);
        }
    }

    private void UpdataDonate(int curDonateNum)
    {
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        // Uses the broadcast amount with the limit for the box level cached at this moment.
        donateImage.fillAmount = 1.0f * curDonateNum / donateExpManager.GetDonateBoxConfig(donateExpManager.GetCurDonateLevel()).produceLimit;
    }

    private void UpdataExpBox(int curEpxBoxNum)
    {
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        expExpImage.fillAmount = 1.0f * curEpxBoxNum / donateExpManager.GetExpBoxConfig(donateExpManager.GetCurExpBoxLevel()).produceLimit;

    }

    private void OnEventDonate()
    {
        // An empty box only gets a tip, and no request is sent.
        if(DonateExpManager.GetInstance().GetCurDonateExps() > 0)
        {
            // The coin box is gated by the money box's open level, the building the tip names (-3).
            if (PlayerInfo.GetInstance().GetLevel() < BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MoneyBox).openLevel_)
            {
                int unlockLevelLimit = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MoneyBox).openLevel_;
                WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), unlockLevelLimit, GlobalFormat.GetBuildingName(-3)));
            }
            else
            {
                SocketNetCommand netCommand = new SocketNetCommand(22600, NetSucceedGetMoney, NetFailGetMoney);
                SocketDelayManager.Instance.SendDelay(netCommand);
            }
        }
        else
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
        }
    }

    private void NetSucceedGetMoney(JsonValue json)
    {
        JsonValue rewardInfo = json.Get("rewardInfo");
        // The amount is read from the first rewardInfo entry, and only a positive amount is
        // announced as "overview_income".
        int num = rewardInfo.Get(0).Get("num").GetInt();

        BJDebug.Log("-----------------------Get money------------------------------" + num);

        if (num > 0)
        {
            EventNotificationCenter.GetInstance().Broadcast<int>("overview_income", num);
        }

        // Currency from the reply is applied before the box state is updated.
        KnapsackManager.GetInstance().ProcessCurrency(json);

        JsonValue jsonTemp = json.Get("donateCoinBoxInfo");

        // Box state changes only when the reply includes it. UpdateDonateData then broadcasts,
        // which redraws the coin fill.
        if (!jsonTemp.IsNull())
        {
            DonateExpManager.GetInstance().UpdateDonateData(jsonTemp);
        }
    }
    private void NetFailGetMoney(JsonValue json)
    {
        // The tip appears only when the failure reply carries an "er" key.
        if (json.Get("er") != null)
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
        }
    }
    
    private void OnEventExpBox()
    {
        // Create shows its own tip and returns null below the unlock level; the result isn't
        // needed here.
        ExpBoxController.Create();
    }

    private IEnumerator TimerUpdateExpBox()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            // The level is read on every tick, so a box starts accruing as soon as it unlocks,
            // without restarting the timer.
            if (PlayerInfo.GetInstance().GetLevel() >= BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MoneyBox).openLevel_)
            {
                DonateExpManager.GetInstance().CalculateDonate();
            }

            if (PlayerInfo.GetInstance().GetLevel() >= BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.EXPCenter).openLevel_)
            {
                DonateExpManager.GetInstance().CalculateExpBox();
            }
        }
    }
}
