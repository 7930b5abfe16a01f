/*
 * Shows a popup card for another player built from a preview reply: their level, a society item or
 * a none-society label, a visit button and a sorted list of their star staff. Create only
 * instantiates the prefab. InitChatInfo (from a chat entry, with a slide-in animation) or
 * InitMemberInfo (from a society member, no animation) must follow to fill it. Both paths build or
 * refresh the same MiniPlayerInfo and end in InitClerkChild. While an enter or exit animation
 * runs, isPlaying makes InitChatInfo return early.
 */
using UnityEngine;



using System.Collections.Generic;



public class ChatMemberController : MonoBehaviour

{

    private const string PREFAB_PATH = "GuiPrefab/Panel_ChatMember";

    /// <summary>
    /// While true, the Init methods wire the button handlers and build a new MiniPlayerInfo; when
    /// false, they refresh the existing one instead.
    /// </summary>
    private bool isInit = true;



    public GameObject mVisitorBtn;

    public GameObject mBackBtn;

    public MiniPlayerInfoItemController mMiniPlayerControl;

    public UILabel mLevel;

    public UILabel mLogoTitle;

    public UILabel mStarTitle;



    public GameObject mClerkChild;

    public UIScrollView mScrollView;

    public UIGrid mClerkParent;



    /// <summary>
    /// Returns the component on a new, still empty instance parented to the UI anchor; one of the
    /// Init methods must be called next.
    /// </summary>
    public static ChatMemberController Create()

    {

        GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;

        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());

        ChatMemberController control = go.GetComponent<ChatMemberController>();

        return control;

    }

    private ChatInfo mInfo;

    public void InitChatInfo(ChatInfo info, JsonValue memberData)

    {

        // Ignored while the enter animation from EnterAnim or the exit animation from OnBack is
        // running.
        if (isPlaying) return;



        if (isInit)

        {

            mNoneSocietyLab.text = GetText("none_society");

            UIEventListener.Get(mVisitorBtn).onClick = OnVisit;

            UIEventListener.Get(mBackBtn).onClick = OnBack;

            // Both the back button and the close object play the exit animation before the panel
            // closes.
            UIEventListener.Get(close).onClick = OnBack;

        }



        gameObject.SetActive(true);

        mInfo = info;

        if (isInit)

        {

            mPlayerInfo = new MiniPlayerInfo(memberData.Get("playerInfo"));

        }

        else

        {

            mPlayerInfo.Refresh(memberData.Get("playerInfo"));

        }

        mStarClerks = mPlayerInfo.clerkInfo_;

        // Without a chat entry, the level shown comes from FriendManager's level instead.
        if (mInfo == null)

        {

            mLevel.text = QuavaNix.FriendManager.instance.level.ToString();

        }

        else

        {

            mLevel.text = mInfo.level_ + "";

        }

        mLogoTitle.text = GetText("alliance");

        mStarTitle.text = GetText("star_staff");

        SocietyInfo data = mPlayerInfo.societyDetail_;

        // A null or empty societyId shows the none-society label and hides the society item.
        bool noneSociety = string.IsNullOrEmpty(data.societyId);

        mNoneSocietyLab.enabled = noneSociety;

        if (mMiniPlayerControl.mSocietyItem != null)

        {

            mMiniPlayerControl.mSocietyItem.gameObject.SetActive(!noneSociety);

        }

        if (mInfo == null)

        {

            mMiniPlayerControl.Init(mPlayerInfo, QuavaNix.FriendManager.instance.level);

        }

        else

        {

            mMiniPlayerControl.Init(mPlayerInfo, mInfo.level_);

        }

        mVisitorBtn.GetComponentInChildren<UILabel>().text = GetText("visit");

        // The visit button is hidden while the player is visiting someone.
        if (QuavaNix.FriendManager.instance.IsVisiting())

        {

            mVisitorBtn.SetActive(false);

        }

        InitClerkChild();



        EnterAnim();

    }

    /// <summary>
    /// Fills the card from a society member. Here back closes at once without animation, the close
    /// object is not wired, no enter animation plays and the level always comes from the member.
    /// </summary>
    public void InitMemberInfo(MemberInfo info, JsonValue memberData)

    {

        if (isInit)

        {

            mNoneSocietyLab.text = GetText("none_society");

            UIEventListener.Get(mVisitorBtn).onClick = OnVisit;

            UIEventListener.Get(mBackBtn).onClick = ClosePanel;

        }

        gameObject.SetActive(true);



        mMemberInfo = info;

        if (isInit)

        {

            mPlayerInfo = new MiniPlayerInfo(memberData.Get("playerInfo"));

        }

        else

        {

            mPlayerInfo.Refresh(memberData.Get("playerInfo"));

        }

        mStarClerks = mPlayerInfo.clerkInfo_;

        mLevel.text = mMemberInfo.level_ + "";

        mLogoTitle.text = GetText("alliance");

        mStarTitle.text = GetText("star_staff");

        SocietyInfo data = mPlayerInfo.societyDetail_;

        bool noneSociety = string.IsNullOrEmpty(data.societyId);

        mNoneSocietyLab.enabled = noneSociety;

        if (mMiniPlayerControl.mSocietyItem != null)

        {

            mMiniPlayerControl.mSocietyItem.gameObject.SetActive(!noneSociety);

        }

        mMiniPlayerControl.Init(mPlayerInfo, mMemberInfo.level_);

        mVisitorBtn.GetComponentInChildren<UILabel>().text = GetText("visit");



        InitClerkChild();

    }



    public UILabel mNoneSocietyLab;

    private List<ClerkInfo> mStarClerks;



    public GameObject close;



    /// <summary>
    /// Rebuilds the staff list: removes the old children, sorts, adds one child per clerk, then
    /// resets the scroll view and the grid layout.
    /// </summary>
    private void InitClerkChild()
    {
        NGUIUtility.ClearChildren(mClerkParent.gameObject, 0);



        // Sort order: higher level first. On equal level, elite (isElite above 0) comes before
        // non-elite. If both are elite or both are not, compare ability plus extraAbility, then
        // effective plus extraEffective, then charm plus extraCharm, then maxEnergy plus
        // extraEnergy, larger first. For example, between two level-5 elites with ability sums 80
        // and 70, the 80 comes first, while a level-6 non-elite still precedes both.
        mStarClerks.Sort(
            delegate(ClerkInfo a, ClerkInfo b)
            {
                if (a.level < b.level)
                {
                    return 1;
                }
                else if (a.level > b.level)
                {
                    return -1;
                }
                else if (a.config.isElite > 0 && b.config.isElite > 0)
                {
                    if (a.ability + a.extraAbility > b.ability + b.extraAbility)
                    {
                        return -1;
                    }
                    else if (a.ability + a.extraAbility <
                        b.ability + b.extraAbility)
                    {
                        return 1;
                    }
                    else if (a.effective + a.extraEffective >
                        b.effective + b.extraEffective)
                    {
                        return -1;
                    }
                    else if (a.effective + a.extraEffective <
                        b.effective + b.extraEffective)
                    {
                        return 1;
                    }
                    else if (a.charm + a.extraCharm >
                        b.charm + b.extraCharm)
                    {
                        return -1;
                    }
                    else if (a.charm + a.extraCharm <
                        b.charm + b.extraCharm)
                    {
                        return 1;
                    }
                    else if (a.config.maxEnergy + a.extraEnergy >
                        b.config.maxEnergy + b.extraEnergy)
                    {
                        return -1;
                    }
                    else if (a.config.maxEnergy + a.extraEnergy <
                        b.config.maxEnergy + b.extraEnergy)
                    {
                        return 1;
                    }
                    return 0;
                }
                else if (a.config.isElite > 0 && b.config.isElite <= 0)
                {
                    return -1;
                }
                else if (a.config.isElite <= 0 && b.config.isElite > 0)
                {
                    return 1;
                }
                else if (a.config.isElite <= 0 && b.config.isElite <= 0)
                {
                    if (a.ability + a.extraAbility > b.ability + b.extraAbility)
                    {
                        return -1;
                    }
                    else if (a.ability + a.extraAbility <
                        b.ability + b.extraAbility)
                    {
                        return 1;
                    }
                    else if (a.effective + a.extraEffective >
                        b.effective + b.extraEffective)
                    {
                        return -1;
                    }
                    else if (a.effective + a.extraEffective <
                        b.effective + b.extraEffective)
                    {
                        return 1;
                    }
                    else if (a.charm + a.extraCharm >
                        b.charm + b.extraCharm)
                    {
                        return -1;
                    }
                    else if (a.charm + a.extraCharm <
                        b.charm + b.extraCharm)
                    {
                        return 1;
                    }
                    else if (a.config.maxEnergy + a.extraEnergy >
                        b.config.maxEnergy + b.extraEnergy)
                    {
                        return -1;
                    }
                    else if (a.config.maxEnergy + a.extraEnergy <
                        b.config.maxEnergy + b.extraEnergy)
                    {
                        return 1;
                    }
                    return 0;

                }

                return 0;

            });
        for (int i = 0; i < mStarClerks.Count; i++)
        {
            ClerkInfo cInfo = mStarClerks[i];

            GameObject child = NGUITools.AddChild(mClerkParent.gameObject, mClerkChild);
            ClerkInfoControl control = child.GetComponent<ClerkInfoControl>();
            control.Init(cInfo, true);
        }
        // Scroll position and grid layout are reset after the children are added, so both reflect
        // the new list.
        mScrollView.ResetPosition();
        mClerkParent.Reposition();
    }

    private bool isPlaying;

    public void OnBack(GameObject go)

    {

        // isPlaying stays true until the exit animation finishes; then the panel closes through
        // ClosePanel.
        isPlaying = true;

        GetComponent<MoveAnim>().PlayEnd(delegate()

        {

            isPlaying = false;

            ClosePanel(null);

        });

    }

    public void ClosePanel(GameObject go)

    {

        // Ends the panel through its UIComponent. It takes a GameObject so it can also serve
        // directly as a click handler.
        gameObject.GetComponent<UIComponent>().End();

    }

    private void EnterAnim()

    {

        isPlaying = true;

        GetComponent<MoveAnim>().PlayStart(delegate()

        {

            isPlaying = false;

        });

    }



    private TweenPosition mTween;

    private void OnVisit(GameObject go)

    {

        // Sends a visit of type invite for the shown player, with no callbacks.
        QuavaNix.FriendManager.Visit(mPlayerInfo.gpId_, VisitFriSociType.invite, null, null);

    }

    private MiniPlayerInfo mPlayerInfo;

    private MemberInfo mMemberInfo;

    private SocietyInfo mSociety;



    private string GetText(string key)

    {

        return LanguageManager.GetInstance().GetText(key);

    }

}
