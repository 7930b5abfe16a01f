/*
 * Draws one row of the ranking list and lets the player visit the ranked player. RankingController
 * passes in a RankingPlayerInfo, the tab value and the zero-based row index through Refresh.
 * Refresh picks the medal label and background for the row from the index, and it picks a grade
 * icon or a money icon from the tab. The visit button uses the stored info, so it acts on whatever
 * Refresh last set; because the endless list reuses row objects, this changes as rows scroll.
 */
using UnityEngine;
using QuavaNix;

public class RankingItem : MonoBehaviour
{
    #region 碰撞体上所有的对象
    public UISprite rankBg;

    public UILabel firstLab;

    public UILabel secondLab;
    public UILabel thirdLab;
    public UILabel otherLab;

    public UISprite roleHeadSp;
    public UILabel roleLevelLab;

    public UISprite gradeIcon;
    public UISprite moneyIcon;

    public UILabel roleNameLab;
    public UILabel goodNumLab;
    public UILabel gradeNumLab;

    public GameObject visitBnt;
    public UILabel fVisitLabl;
    #endregion

    #region 脚本内可变化的数据
    /// <summary>
    /// The tab value arrives as an int and is cast to this local enum, whose values match the one
    /// in RankingController.
    /// </summary>
    private TabType mSelectedTab;
    private RankingPlayerInfo mPlayerInfo;
    private int mRankIndex;
    #endregion

    void Awake()
    {
        fVisitLabl.text = LanguageManager.GetInstance().GetText("visit");
        UIEventListener.Get(visitBnt).onClick = OnEventVisit;
    }

    #region 初始化UI
    public void Refresh(RankingPlayerInfo playerInfo, int type, int rankIndex)
    {

        mSelectedTab = (TabType)type;
        mPlayerInfo = playerInfo;
        mRankIndex = rankIndex;

        // Indexes 0 to 2 show fixed first, second and third labels with their own backgrounds, and
        // every other index shows a numbered label.
        if (mRankIndex == 0)
        {
            rankBg.spriteName = "PHB-floor-y";
            firstLab.gameObject.SetActive(true);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mRankIndex == 1)
        {
            rankBg.spriteName = "PHB-floor-b";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(true);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mRankIndex == 2)
        {
            rankBg.spriteName = "PHB-floor-g";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(true);
            otherLab.gameObject.SetActive(false);
        }
        else
        {
            rankBg.spriteName = "PHB-floor-gr";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(true);
            // Shown as the one-based rank, for example index 5 shows "6".
            otherLab.text = mRankIndex + 1 + string.Empty;
        }

        roleLevelLab.text = mPlayerInfo.level + string.Empty;

        // Names longer than 25 characters are replaced by the default name plus the rank, for
        // example index 3 gives the default name followed by 4.
        if (mPlayerInfo.name.Length <= 25)
            roleNameLab.text = mPlayerInfo.name;
        else
        {
            roleNameLab.text = LanguageManager.GetInstance().GetText("default_name") + (mRankIndex + 1);
        }

        goodNumLab.text = mPlayerInfo.likeCount + string.Empty;
        // The rich list (TAB_3) shows a money icon next to the score, and the other tabs show a
        // grade icon.
        if (mSelectedTab != TabType.TAB_3)
        {
            gradeIcon.gameObject.SetActive(true);
            moneyIcon.gameObject.SetActive(false);
        }
        else
        {
            gradeIcon.gameObject.SetActive(false);
            moneyIcon.gameObject.SetActive(true);
        }
        gradeNumLab.text = mPlayerInfo.score + string.Empty;
    }
    #endregion

    private void OnEventVisit(GameObject go)
    {
        // A visit is refused while a challenge is running.
        if (ChallengeManager.GetInstance().isChallenging)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_challenge"));
            return;
        }
        // Compared by gpId, so the player's own row gives a tip instead of a visit.
        if (string.Equals(mPlayerInfo.gpId, PlayerInfo.GetInstance().GetGpId()))
        {
            WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("visit_not_myself"));
        }
        else
        {
            FriendManager.Visit(mPlayerInfo.gpId, LevelSuccessType.VisitByOthreInSameScene);
        }
    }

    enum TabType
    {
        TAB_1 = 3,
        TAB_2 = 1,
        TAB_3 = 2
    }
}
