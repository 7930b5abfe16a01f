/*
 * One clickable entry in the message panel. A Create… method stores the data for one message kind
 * and sets the icon, Init hooks the click, and OnCreate opens the matching detail window for the
 * stored kind. Entries for missing science also mark the patient's HUD, and OnDestroy releases
 * that mark.
 */
using UnityEngine;
using QuavaNix;

public class MsgItemControl : MonoBehaviour
{
    /// <summary>
    /// Chooses which detail window OnCreate opens; it is set only by the Create… methods.
    /// </summary>
    MsgCenterPanel msgCenterType;

    string mType;
    int mConfigId;
    QuavaNixPatient mPatientInfo;
    ClerkInfo mClerkInfo;
    ThanksLetterInfo mThanksInfo;
    SpecialPatientInfo mSpecialPatientInfo;
    ThiefAttackInfo mThiefInfo;
    GameObject mParent;

    int mThankIndex;
    int mScienceId;
    int mScienceLv;

    public UISprite Icon;
    public void Init()
    {
        UIEventListener.Get(gameObject).onClick = OnCreate;
    }

    void OnDestroy()
    {
        // Pairs with RegisterHudState in CreateOther, which only NoScience entries call.
        if (mType == MsgEvent.NoScience && mPatientInfo != null)
        {
            mPatientInfo.ReleaseHudState(PersonHudController.PersonState.NoScience);
        }
        
    }

    public void OnCreate(GameObject go)
    {
        switch (msgCenterType)
        {
            case MsgCenterPanel.Nomal:
                // Only science entries pass the technology id and level; all others pass -1 for
                // both.
                if (mType == MsgEvent.NoScience)
                {
                    MsgNormal.Create(mType, mPatientInfo, this, mScienceId, mScienceLv);
                }
                else
                {
                    MsgNormal.Create(mType, mPatientInfo, this, -1,-1);
                }
                break;
            case MsgCenterPanel.Resign:
                MsgResign.Create(mClerkInfo);
                break;
            case MsgCenterPanel.Thanks:
                MsgThanks.Create(mThanksInfo, mThankIndex);
                break;
            case MsgCenterPanel.Special:
                SpecialPatientPanelController.Create(mSpecialPatientInfo);
                break;
            case MsgCenterPanel.Thief:
                MsgThief.Create(mThiefInfo,false);
                break;
            default:
                break;
        }
    }

    public void CreateOther(string type, QuavaNixPatient info,GameObject parent_,int scienceId = -1,int scienceLv = -1)
    {
        //只有科技不足需要添加一条
        if (type == MsgEvent.NoScience)
        {
            // The patient keeps a reference to this entry and gets the NoScience HUD state. The
            // science parameters stay -1 when the caller passes none.
            info.scienceItem = this;
            info.RegisterHudState(PersonHudController.PersonState.NoScience);
        }
        msgCenterType = MsgCenterPanel.Nomal;
        mType = type;
        mScienceId = scienceId;
        mScienceLv = scienceLv;
        mPatientInfo = info;
        mParent = parent_;
        Icon.spriteName = "ZJM-Diagnostic-board";
        Icon.MakePixelPerfect();
    }
    /// <summary>
    /// Keeps the letter index so MsgThanks.Create gets it when the entry is clicked.
    /// </summary>
    public void CreateThanks(string type, ThanksLetterInfo info, GameObject parent_,int thankIndex)
    {
        msgCenterType = MsgCenterPanel.Thanks;
        mThankIndex = thankIndex;
        mThanksInfo = info;
        mType = type;
        mConfigId = info.patientConfigId;
        mParent = parent_;
        Icon.spriteName = "ZJM-Thank";
        Icon.MakePixelPerfect();
    }

    public void CreateResign(ClerkInfo info, GameObject parent_)
    {
        msgCenterType = MsgCenterPanel.Resign;
        mClerkInfo = info;
        mParent = parent_;
        Icon.spriteName = "ZJM-resignation";
        Icon.MakePixelPerfect();
    }

    public void CreateSpecialPatient(SpecialPatientInfo info, GameObject parent_)
    {
        msgCenterType = MsgCenterPanel.Special;
        mSpecialPatientInfo = info;
        mParent = parent_;
        Icon.spriteName = "ZJM-Special-symptoms";
        Icon.MakePixelPerfect();
    }

    public void CreateThiefAttack(ThiefAttackInfo info, GameObject parent_)
    {
        msgCenterType = MsgCenterPanel.Thief;
        mThiefInfo = info;
        mParent = parent_;
        Icon.spriteName = "ZJM_Special_mouse";
        Icon.MakePixelPerfect();
    }
}
