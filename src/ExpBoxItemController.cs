/*
 * Drives one clerk row of the exp box panel. It shows the clerk's stats and progress through the
 * current level, and spends exp box experience on that clerk. Refresh binds the row to a clerk and
 * moves the exp and level listeners onto it, so a pooled row follows only the clerk it shows. The
 * add button sends one request per tap and repeats while held. The server reply updates the box
 * through DonateExpManager and the clerk through ClerkManager, then rebinds the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpBoxItemController : MonoBehaviour
{
    public UISprite headSp;
    public UILabel nameLab;
    public UILabel leechLab;
    public UILabel efficLab;
    public UILabel lvLab;

    public UIProgressBar progressbar;
    public UILabel expLab;
    public GameObject addBt;

    private ClerkInfo _clerkInfo;
    private ClerkInfo mLastClerkInfo;

    private int addNumExp = 0;
    private bool stillPress = false;
    /// <summary>
    /// Delay before a held button starts repeating; secAdd is the interval between repeats.
    /// </summary>
    private float sec = 0.4f;
    private float secAdd = 0.1f;

    public static ExpBoxItemController Create(GameObject preItem, GameObject parent, ClerkInfo clerkInfo)
    {
        //You have to active the prefab for a while on iOS platform to instantiate it or you'll get a NULL.
        preItem.SetActive(true);
        GameObject item = UnityEngine.Object.Instantiate(preItem) as GameObject;
        item.SetParent(parent);
        ExpBoxItemController ctrl = item.GetComponent<ExpBoxItemController>();
        ctrl.Refresh(clerkInfo);
        ctrl.Init();

        // The template goes back to inactive so it doesn't show up in the grid itself.
        preItem.SetActive(false);
        return ctrl;
    }

    public void Refresh(ClerkInfo clerkInfo)
    {
        _clerkInfo = clerkInfo;
        nameLab.text = _clerkInfo.name;
        leechLab.text = LanguageManager.GetInstance().GetText("medical_skill_value_label") + (_clerkInfo.ability + _clerkInfo.extraAbility).ToString();
        efficLab.text = LanguageManager.GetInstance().GetText("efficiency_value_label") + (_clerkInfo.effective + _clerkInfo.extraEffective) + " % ";
        lvLab.text = _clerkInfo.level.ToString();
        headSp.spriteName = _clerkInfo.config.icon.ToString();
        headSp.MakePixelPerfect();

        // max is the experience threshold of the next level and min that of the current one. max
        // <= 0 means there is no next level, so the row shows Max and the button's collider is
        // turned off.
        int max = ClerkManager.GetInstance().GetClerkLevelExp(_clerkInfo.level + 1);
        int min = ClerkManager.GetInstance().GetClerkLevelExp(_clerkInfo.level);
        if (max <= 0)
        {
            progressbar.value = 0.0f;
            expLab.text = "Max/Max";
            addBt.GetComponent<BoxCollider>().enabled = false;
            
        }
        else
        {
            // Exp counts within the current level. Example: threshold 100 at this level and 250 at
            // the next gives a span of 150, so exp 60 shows a bar of 0.4 and "60/150".
            progressbar.value = (1.0f * _clerkInfo.exp) / (max - min);
            expLab.text = _clerkInfo.exp.ToString() + "/" + (max - min).ToString();
            addBt.GetComponent<BoxCollider>().enabled = true;
        }

        //Add listener
        if (mLastClerkInfo != null)
        {
            mLastClerkInfo.RemoveExpListener(OnEventExpChange);
            mLastClerkInfo.RemoveLevelListener(OnEventLevelChange);
            _clerkInfo.AddExpListener(OnEventExpChange);
            _clerkInfo.AddLevelListener(OnEventLevelChange);
            mLastClerkInfo = _clerkInfo;
        }
        else
        {
            mLastClerkInfo = _clerkInfo;
            _clerkInfo.AddExpListener(OnEventExpChange);
            _clerkInfo.AddLevelListener(OnEventLevelChange);
        }
    }

    /// <summary>
    /// Called from the panel's OnDestroy, since the clerk record outlives this row.
    /// </summary>
    public void ClearClerkInfoListener()
    {
        if (mLastClerkInfo != null)
        {
            mLastClerkInfo.RemoveExpListener(OnEventExpChange);
            mLastClerkInfo.RemoveLevelListener(OnEventLevelChange);
        }
    }

    void OnEventExpChange()
    {
        // Repeats the threshold math from Refresh for the current clerk whenever its experience
        // changes.
        int max = ClerkManager.GetInstance().GetClerkLevelExp(_clerkInfo.level + 1);
        int min = ClerkManager.GetInstance().GetClerkLevelExp(_clerkInfo.level);
        if (max <= 0)
        {
            progressbar.value = 0.0f;
            expLab.text = "Max/Max";
            addBt.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            progressbar.value = (1.0f * _clerkInfo.exp) / (max - min);
            expLab.text = _clerkInfo.exp.ToString() + "/" + (max - min).ToString();
        }
    }

    void OnEventLevelChange()
    {
        lvLab.text = _clerkInfo.level.ToString();
    }

    private void Init()
    {
        UIEventListener.Get(addBt).onPress = OnPressAdd;

        UIEventListener.Get(addBt).onClick = OnClickAdd;
    }

    private void OnPressAdd(GameObject go, bool isPress)
    {
        stillPress = isPress;
        if (isPress)
        {
            // The coroutine runs on GameManager, not on this row.
            GameManager.GetInstance().StartCoroutine(StartPress());
        }
    }

    private IEnumerator StartPress()
    {
        // A short tap is handled by onClick alone, because stillPress is already false after this
        // first delay. Held past 0.4 s, the button adds again every 0.1 s until release.
        yield return new WaitForSeconds(sec);
        if (stillPress)
        {
            while (stillPress == true)
            {
                OnClickAdd(null);
                yield return new WaitForSeconds(secAdd);
            }
        }
    }

    private void OnClickAdd(GameObject go)
    {
        DonateExpManager donateExpManager = DonateExpManager.GetInstance();
        // The cached count avoids a request when the box is empty; the server can still refuse,
        // which reaches GiveExpToClerkNot.
        int curExpBoxNum = donateExpManager.GetCurExpBoxExps();
        if(curExpBoxNum  <= 0)
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("exp_box_exp_lack"));
            return;
        }

        SocketNetCommand netCommand = new SocketNetCommand(22604,GiveExpToClerk,GiveExpToClerkNot);
        netCommand.AddField("workerId", _clerkInfo.uId);
        // Each call sends one request through the delay manager, so a held button sends one per
        // repeat.
        SocketDelayManager.Instance.SendDelay(netCommand);
    }

    private void GiveExpToClerk(JsonValue json)
    {
        JsonValue expBoxJson = json.Get("donateExpBoxInfo");
        // UpdateExpBoxData broadcasts "exp_box_value", which updates the panel's experience label.
        DonateExpManager.GetInstance().UpdateExpBoxData(expBoxJson);

        JsonValue clerkJson = json.Get("updateWorker");
        ClerkManager.GetInstance().UpdataClerkInfo(clerkJson);
        // Rebinds to the manager's current record for this uId. If that is a different object,
        // this also moves the listeners onto it.
        Refresh(ClerkManager.GetInstance().GetClerkInfo(_clerkInfo.uId));

    }

    private void GiveExpToClerkNot(JsonValue json)
    {
        WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("exp_box_exp_lack"));
    }

}
