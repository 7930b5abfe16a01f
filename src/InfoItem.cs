/*
 * Fills an info panel for either the coin box (type 1) or the exp box. It shows level, limit,
 * hourly rate and stored amount from DonateExpManager. Refresh treats every type other than 1 as
 * the exp box, while Init, the button and OnDestroy act only on 1 and 2. Init hooks the button and
 * subscribes to the matching value broadcast, then Refresh draws everything once; the broadcast
 * handlers redraw only the bar and the amount. The button collects coins for the coin box or opens
 * the exp box panel in place of this one.
 */
using UnityEngine;

public class InfoItem : MonoBehaviour
{
    public UILabel s_titleLab;
    public UILabel s_levelLab;
    public UILabel s_limitLab;
    public UILabel s_produceSpeedlab;
    public UILabel s_desLab;

    public UILabel levelLab;
    public UILabel limitLab;
    public UILabel produceSpeedLab;
    public UIProgressBar progressBar;
    public UISprite progressBarIcon;
    public UILabel expLab;
    public GameObject getBt;
    public UILabel getBtnLab;

    /// <summary>
    /// Set by Refresh. It decides what the button does and which listener OnDestroy removes.
    /// </summary>
    private int panel_type; // 1 donatebox panel type 2 exp box panel

    public void Init(int type)
    {
        UIEventListener.Get(getBt).onClick = OnEventButton;
        if (type == 1)
        {
            // Types other than 1 and 2 get no listener, so the bar stays as Refresh drew it.
            EventNotificationCenter.GetInstance().AddListener<int>("donate_value", UpdateInfo);
        }
        else if (type == 2)
        {
            EventNotificationCenter.GetInstance().AddListener<int>("exp_box_value", UpdateExpInfo);
        }
        Refresh(type);
    }

    public void Refresh(int type)
    {
        panel_type = type;
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        if (type == 1)
        {
            s_titleLab.text = LanguageManager.GetInstance().GetText("donateBox");
            s_levelLab.text = LanguageManager.GetInstance().GetText("level") + ":";
            s_limitLab.text = LanguageManager.GetInstance().GetText("limit") + ":";
            s_produceSpeedlab.text = LanguageManager.GetInstance().GetText("produce_speed") + ":";
            s_desLab.text = LanguageManager.GetInstance().GetText("donate_des");
            getBtnLab.text = LanguageManager.GetInstance().GetText("get_btn_lab");
            levelLab.text = donateExpManager.GetCurDonateLevel().ToString();
            // A config row for the current level must exist; the limit and rate are both read from
            // it.
            DonateExpConfig cf = donateExpManager.GetDonateBoxConfig(donateExpManager.GetCurDonateLevel());
            limitLab.text = cf.produceLimit.ToString();
            // Hourly rate is produceSpeed per produceUnit times 3600; 5 per 60 shows 300. Default
            // float formatting is used, so an uneven ratio such as 1 per 7 prints with decimals.
            produceSpeedLab.text = ((float)cf.produceSpeed / (float)cf.produceUnit * 3600).ToString() + "/" + LanguageManager.GetInstance().GetText("hour"); 
            // Casting both sides to float avoids integer division, which would show 0 for any
            // partly full box.
            progressBar.value = (float)donateExpManager.GetCurDonateExps() / (float)cf.produceLimit;
            progressBarIcon.spriteName = "-3";
            progressBarIcon.MakePixelPerfect();
            expLab.text = donateExpManager.GetCurDonateExps().ToString() + "/" + cf.produceLimit.ToString();
        }
        else
        {
            s_titleLab.text = LanguageManager.GetInstance().GetText("expBox");
            s_levelLab.text = LanguageManager.GetInstance().GetText("level") + ":";
            s_limitLab.text = LanguageManager.GetInstance().GetText("limit") + ":";
            s_produceSpeedlab.text = LanguageManager.GetInstance().GetText("produce_speed") + ":";
            s_desLab.text = LanguageManager.GetInstance().GetText("exp_box_des");
            getBtnLab.text = LanguageManager.GetInstance().GetText("allot_btn_lab");
            levelLab.text = donateExpManager.GetCurExpBoxLevel().ToString();
            DonateExpConfig cf = donateExpManager.GetExpBoxConfig(donateExpManager.GetCurExpBoxLevel());
            limitLab.text = cf.produceLimit.ToString();
            produceSpeedLab.text = ((float)cf.produceSpeed / (float)cf.produceUnit * 3600).ToString() + "/" + LanguageManager.GetInstance().GetText("hour");
            progressBarIcon.spriteName = "24";
            progressBarIcon.MakePixelPerfect();
            // Only the exp icon is scaled down; the coin icon keeps its pixel-perfect size.
            progressBarIcon.transform.localScale = new Vector3(0.35f, 0.35f, 1.0f);
            progressBar.value = (float)donateExpManager.GetCurExpBoxExps() / (float)cf.produceLimit;
            expLab.text = donateExpManager.GetCurExpBoxExps().ToString() + "/" + cf.produceLimit.ToString();
        }
    }

    void UpdateInfo(int curDonateNum)
    {
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        DonateExpConfig cf = donateExpManager.GetDonateBoxConfig(donateExpManager.GetCurDonateLevel());
        // The limit is looked up on each broadcast, so a level change from server data shows the
        // new limit.
        progressBar.value = (float)curDonateNum / (float)cf.produceLimit;
        expLab.text = curDonateNum.ToString() + "/" + cf.produceLimit.ToString();
    }

    void UpdateExpInfo(int curExpNum)
    {
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        DonateExpConfig cf = donateExpManager.GetExpBoxConfig(donateExpManager.GetCurExpBoxLevel());
        progressBar.value = (float)curExpNum / (float)cf.produceLimit;
        expLab.text = curExpNum.ToString() + "/" + cf.produceLimit.ToString();
    }

    private void OnEventButton(GameObject go)
    {
        if (panel_type == 1)
        {
            // An empty box only gets a tip, and no request is sent.
            if (DonateExpManager.GetInstance().GetCurDonateExps() > 0)
            {
                SocketNetCommand netCommand = new SocketNetCommand(22600, NetSucceedGetMoney, NetFailGetMoney);
                SocketDelayManager.Instance.SendDelay(netCommand);
            }
            else
            {
                WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
            }
        }
        else if (panel_type == 2)
        {
            ExpBoxController.Create();
            // Ends the enclosing panel right after asking for the exp panel. Create itself
            // refuses, with a tip, below the unlock level.
            gameObject.transform.parent.GetComponent<UIComponent>().End();
        }
    }

    void OnDestroy()
    {
        // Removes only the listener Init added for the type Refresh stored.
        if (panel_type == 1)
        {
            EventNotificationCenter.GetInstance().RemoveListener<int>("donate_value", UpdateInfo);
        }
        else if (panel_type == 2)
        {
            EventNotificationCenter.GetInstance().RemoveListener<int>("exp_box_value", UpdateExpInfo);
        }
    }

    private void NetSucceedGetMoney(JsonValue json)
    {
        // Currency is applied first, then the collected amount is shown as a tip and announced if
        // positive.
        KnapsackManager.GetInstance().ProcessCurrency(json);
        JsonValue rewardInfo = json.Get("rewardInfo");

        WeakTip.CreateTip(TipOffset.Center, rewardInfo.Get(0).Get("num").GetInt().ToString());
        int num = rewardInfo.Get(0).Get("num").GetInt();

        BJDebug.Log("-----------------------Get money------------------------------" + num);

        if (num > 0)
        {
            EventNotificationCenter.GetInstance().Broadcast<int>("overview_income", num);
        }

        JsonValue jsonTemp = json.Get("donateCoinBoxInfo");

        // Box state changes only when the reply includes it, and the resulting broadcast redraws
        // this panel's bar.
        if (!jsonTemp.IsNull())
        {
            DonateExpManager.GetInstance().UpdateDonateData(jsonTemp);
        }
    }
    private void NetFailGetMoney(JsonValue json)
    {
        // Every failure shows the same empty-box tip, whatever the reply holds.
        WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
    }
}
