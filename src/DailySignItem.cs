/*
 * Draws one day cell of the sign-in calendar. Init takes a DailySignConfig, uses
 * DailySignManager's sign-in count to decide whether the day is already signed, draws the cell and
 * wires click and press. Clicking the one signable day sends the sign-in command. On success, the
 * reply updates the knapsack and DailySignManager, and the cell redraws as signed. Holding a press
 * shows a popup with a name and description over the cell.
 */
using UnityEngine;

public class DailySignItem : MonoBehaviour
{
    public const string SIGNED_BG = "MRQD_frame_B_1";
    public const string NORMAL_BG = "MRQD_frame_B";
    public const string BOX_BG = "MRQD_frame_y";
    public const string GIFT_BOX = "MRQD_Packs";
    public const string OPENED_BOX = "MRQD_Packs_1";
    /// <summary>
    /// Server command sent by DailySignNet.
    /// </summary>
    const short DAILY_SIGN_COMMAND = 21304;

    public UISprite bg;
    public UISprite icon;
    public UISprite knapBg;
    public UILabel label;
    public UILabel monthDoubleLab;

    public UISprite box;
    public GameObject selected;
    public GameObject descObj;
    public UILabel nameLab;
    public UILabel descLab;

    private bool isSigned = false;
    private bool canSign = false;
    private DailySignConfig mConfig;
    /// <summary>
    /// Set only for type 0 days and left null otherwise; Refresh and OnItemPress read it only when
    /// the type is not above 0.
    /// </summary>
    private KnapsackItem reward;
    public void Init(DailySignConfig config)
    {
        mConfig = config;
        if (mConfig.type == 0)
        {
            // A type 0 day shows only the first item of its reward.
            reward = mConfig.rewardInfo.GetItems()[0];
        }
        // Days up to the sign-in count are done; with a count of 5, days 1 to 5 are drawn as
        // signed.
        isSigned = config.date <= DailySignManager.GetInstance().signInCount;
        Refresh();		
        UIEventListener.Get(gameObject).onClick = OnItemClick;
        UIEventListener.Get(gameObject).onPress = OnItemPress;
    }

    /// <summary>
    /// Redraws the cell from isSigned, mConfig and reward; Init calls it, and so does a successful
    /// sign-in.
    /// </summary>
    void Refresh()
    {
        if (isSigned)
        {
            if (mConfig.type > 0)
            {
                box.gameObject.SetActive(true);
                icon.gameObject.SetActive(false);
                label.text = string.Empty;
                box.spriteName = OPENED_BOX;
                box.MakePixelPerfect();
                box.transform.localScale = Vector3.one * 0.9f;
                // Claimed days are drawn faded at 0.4 alpha.
                box.alpha = 0.4f;
            }
            else
            {
                box.gameObject.SetActive(false);
                icon.gameObject.SetActive(true);
                icon.spriteName = GlobalFormat.GetKnapSprName((int)reward.type);
                if (KnapsackTools.isEquip(reward.type))
                {
                    knapBg.gameObject.SetActive(true);
                    knapBg.spriteName = GlobalFormat.GetKnapBGName((int)reward.type, false);
                }
                else
                {
                    knapBg.gameObject.SetActive(false);
                }
                icon.MakePixelPerfect();
                icon.transform.localScale = Vector3.one * 0.5f;
                icon.alpha = 0.4f;
                label.text = LanguageManager.GetInstance().GetText("confirm_has_rev_lab");
            }
            monthDoubleLab.text = string.Empty;
            bg.spriteName = SIGNED_BG;
            selected.SetActive(false);
            // With the collider off, the cell gets no click or press, so a claimed day cannot be
            // signed again or show its popup.
            GetComponent<SphereCollider>().enabled = false;
        }
        else
        {
            // Only the day right after the count is signable, and only if today is not signed yet;
            // for example, a count of 5 with no sign-in today makes day 6 signable.
            canSign = !DailySignManager.GetInstance().isSigned && mConfig.date == DailySignManager.GetInstance().signInCount + 1;
            selected.SetActive(canSign);
            if (mConfig.type > 0)
            {
                box.gameObject.SetActive(true);
                icon.gameObject.SetActive(false);
                label.text = string.Empty;
                box.spriteName = GIFT_BOX;
                box.MakePixelPerfect();
                box.transform.localScale = Vector3.one * 0.9f;
                box.alpha = 1;
                bg.spriteName = BOX_BG;
            }
            else
            {
                box.gameObject.SetActive(false);
                icon.gameObject.SetActive(true);
                icon.spriteName = GlobalFormat.GetKnapSprName((int)reward.type);
                if (KnapsackTools.isEquip(reward.type))
                {
                    knapBg.gameObject.SetActive(true);
                    knapBg.spriteName = GlobalFormat.GetKnapBGName((int)reward.type, false);
                }
                else
                {
                    knapBg.gameObject.SetActive(false);
                }
                icon.MakePixelPerfect();
                icon.transform.localScale = Vector3.one * 0.5f;
                icon.alpha = 1;
                label.text = "x" + reward.num;
                bg.spriteName = NORMAL_BG;
            }
            if (mConfig.monthCardDoubled)
            {
                monthDoubleLab.text = LanguageManager.GetInstance().GetText("daily_sign_month_card_double");
            }
            else
            {
                monthDoubleLab.text = string.Empty;
            }
            GetComponent<SphereCollider>().enabled = true;
            // The pulsing scale tween runs only on day 1, and only when it is the signable day.
            if(mConfig.date == 1 && canSign)
            {
                // PingPong makes the highlight grow to 1.05 and back, over 0.5 seconds each way,
                // again and again.
                TweenScale scale = TweenScale.Begin(selected.gameObject, 0.5f, Vector3.one * 1.05f);
                scale.style = UITweener.Style.PingPong;
                scale.PlayForward();
            }
        }
    }

    void OnItemClick(GameObject go)
    {
        if (!canSign)
            return;
        DailySignNet();
    }

    void DailySignNet()
    {
        // No fail handler is given, so only a successful reply changes the cell.
        var cmd = new SocketNetCommand(DAILY_SIGN_COMMAND, DailySignSuccess, null);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    void DailySignSuccess(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        // SetSignData also broadcasts the new count, which updates the panel's count label; the
        // cell itself is then marked signed locally.
        DailySignManager.GetInstance().SetSignData(json);
        isSigned = true;
        canSign = false;
        Refresh();
    }

    void OnItemPress(GameObject go, bool isPress)
    {
        if (isPress)
        {
            // Places the popup on this cell before filling and showing it; releasing the press
            // hides it.
            descObj.transform.position = transform.position;
            if (mConfig.type > 0)
            {
                nameLab.text = LanguageManager.GetInstance().GetText("daily_sign_box_name");
                descLab.text = LanguageManager.GetInstance().GetText("daily_sign_box_desc");
            }
            else
            {
                nameLab.text = GlobalFormat.GetKnapName((int)reward.type);
                descLab.text = GlobalFormat.GetKnapDesc((int)reward.type);
            }
            descObj.SetActive(true);
        }
        else
        {
            descObj.SetActive(false);
        }
    }
}
