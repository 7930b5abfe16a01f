/*
 * Drives the ranking panel, which has two columns. The left column is the server's guild ranking
 * list, and the right column explains the rewards per rank band. Refresh(stat) sets the
 * open/closed banners for the event state, builds the right column and the player's guild badge
 * from local config, and then requests the ranking from the server. OnRankSuccess rebuilds the
 * left list from the reply, and OnFail shows the error dialog for the returned status code. Update
 * keeps the title countdown label ticking while time remains.
 */
using UnityEngine;
using System.Collections.Generic;
using SmileUtil;


public class MedicalShipRankPanelController : MonoBehaviour {
    #region  左侧公会排行榜
    public UIScrollView scrowView;
    public GameObject mUIGrid;
    public GameObject prefabItem;
 
    public UISprite mSocietyBg;
    public UISprite mSocietyIcon;
    public UILabel mMyRank;

    #endregion

    #region 右侧公会奖励介绍
    public UIScrollView scrowView1;
    public GameObject mUIGrid1;
    public GameObject prefabItem1;

    public UILabel mRightIntroduce;
    public UILabel mRightMyRank;

    #endregion
    public UILabel mRankTitleLab;
    public UILabel mRankTitleTimeLab;
    public GameObject mIsOpenObjTitle;
    public UILabel mIsOpenLab;
    //status
    //1：首日开放时间内
    //2，开放中
    //3,关闭中
    public void Refresh(int stat)
    {
        // The first-day state shows the "is out" notice. The open state hides both banners. The
        // closed state shows the closed title. Any other value leaves both as they were.
        if (stat == (int)enOpenStatus.firstDayCurrentTime)
        {
            mIsOpenObjTitle.SetActive(false);
            mIsOpenLab.gameObject.SetActive(true);
        }
        else if (stat == (int)enOpenStatus.currentTime)
        {
            mIsOpenObjTitle.SetActive(false);
            mIsOpenLab.gameObject.SetActive(false);
        }
        else if (stat == (int)enOpenStatus.closeTime)
        {
            mIsOpenObjTitle.SetActive(true);
            mIsOpenLab.gameObject.SetActive(false);
        }
        this.gameObject.SetActive(true);
        // The right column is built from local config before the server request. The reward bands
        // therefore appear even when the ranking request fails.
        RefreshItem();
        GetRankOnline();
    }
    /// <summary>
    /// rewardList holds each distinct reward amount in first-seen order. rewardRepeat counts how
    /// many extra times each amount appears, so that equal rewards can share one rank range.
    /// </summary>
    List<MedicalShipRankItem> rankItem = new List<MedicalShipRankItem>();
    List<int> rewardList = new List<int>();
    Dictionary<int, int> rewardRepeat = new Dictionary<int, int>();

   
    public void InitStart()
    {

    }

    void Update()
    {
        // Seconds left until the event time held by the manager. The label is updated only while
        // this value is positive and the manager reports that a refresh is due.
        long left = MedicalShipManager.GetInstance().GetTime() - GameManager.GetInstance().GetCurrentTime();
        if (MedicalShipManager.GetInstance().IsNeedUpdate(left) && left > 0)
        {
            MedicalShipManager.GetInstance().CdOrOther(mRankTitleTimeLab, left);     
        }
    }
    #region 左侧排行榜
    public void RefreshItem()
    {
        // Clears the right-hand grid first so that repeated Refresh calls do not stack duplicate
        // reward rows.
        BJUtility.PurgeChildren(this.mUIGrid1, true);
        mRightIntroduce.text = GetText("medical_ship_rank_right_introduce");
        mRightMyRank.text = GetText("medical_ship_rank_right_rank_botton");
        mRankTitleLab.text= GetText("medical_ship_rank_title");
        mIsOpenLab.text = GetText("medical_ship_is_out");
       
        LogoInfo logoInfo = SocietyManager.GetInstance().GetSocietyInfo().logoInfo;
        string tmpStr = "";
        // Same zero padding as the rank rows. For example, sign 42 gives "badge_icon_0042".
        for (int i = 0; i < 4 - logoInfo.sign.ToString().Length; i++)
        {
            tmpStr += "0";
        }
        tmpStr += logoInfo.sign.ToString();
        mSocietyIcon.spriteName = string.Format("badge_icon_{0}", tmpStr);
        mSocietyBg.spriteName = string.Format("badge_{0}_{1}", logoInfo.shape, logoInfo.color);

        rewardList.Clear();
        List<int> topreward = new List<int>();
        topreward = GlobalConfig.GetInstance().societyTaskTopRewardMoney;              //奖励钞票数量
        // The top-reward list is ordered by rank. A new amount starts with a repeat count of 0,
        // and each later equal amount adds 1. The list [500, 300, 300, 100] gives rewardList [500,
        // 300, 100] and repeats {500:0, 300:1, 100:0}.
        for(var i=0;i<GlobalConfig.GetInstance().societyTaskTopRewardMoney.Count;i++)
        {
            if (!rewardList.Contains(topreward[i]))
            {
                rewardList.Add(topreward[i]);
                rewardRepeat[topreward[i]] = 0;
            }
            else
            {
                if(rewardRepeat.ContainsKey(topreward[i]))
                {
                    rewardRepeat[topreward[i]] += 1;
                }
                else
                {
                    rewardRepeat[topreward[i]] = 1;
                }
            }
        }

        // preIndex adds up the ranks that earlier grouped amounts absorbed. Each row's starting
        // rank is therefore its list index plus all earlier repeats, plus 1.
        int preIndex = 0;
        for(var i=0;i<rewardList.Count;i++)
        {
            int repeatNum=0;
            if(rewardRepeat.ContainsKey(rewardList[i]))
            {
                repeatNum = rewardRepeat[rewardList[i]];
               
            }
          
            // Tracing [500, 300, 300, 100]: 500 gets rank 1. Then 300 gets rank 2 with repeat 1,
            // shown as "2-3", and preIndex becomes 1. Then 100 gets rank 2+1+1 = 4.
            MedicalShipRankRightItem.Create(prefabItem1,mUIGrid1,rewardList[i],i+preIndex+1,repeatNum);
            preIndex += repeatNum;
        }

        mUIGrid1.GetComponent<UIGrid>().Reposition();
    }
    #endregion
    //排行榜请求，向服务器发请求
    private void GetRankOnline()
    {
        // Sends the ranking request through the delayed socket queue. The result arrives later in
        // OnRankSuccess or OnFail.
        SocketNetCommand tmpNetCommand = new SocketNetCommand(NetProtocol.ON_GET_MEDICAL_SCHEDULE_RANKING, new SystemDelegate.NetDelegate(OnRankSuccess), new SystemDelegate.NetDelegate(OnFail));
        SocketDelayManager.Instance.SendDelay(tmpNetCommand);
    }

    private void OnRankSuccess(JsonValue json)
    {
        // Removes the old rank rows before adding the new ones, so each reply replaces the list
        // rather than adding to it.
        BJUtility.PurgeChildren(this.mUIGrid, true);
        if (!json.Get("rankInfo").IsNull())
        {
            JsonValue rankInfoJson = json.Get("rankInfo");
            for (int i = 0; i < rankInfoJson.GetLength(); i++)
            {
                JsonValue item = rankInfoJson.Get(i);
                MedicakShipRankInfo findItem = new MedicakShipRankInfo();
                findItem.Init(item);
                // Each JSON entry becomes a rank record and a row at its array index. The first
                // entry is drawn as first place.
                rankItem.Add(MedicalShipRankItem.Create(prefabItem, mUIGrid, findItem, i));
            }
            mUIGrid.GetComponent<UIGrid>().Reposition();
        }
        // Scrolls the list back to its start after the rebuild, including when the reply had no
        // rankInfo.
        scrowView.ResetPosition();

        if (!json.Get("myRank").IsNull())
        {
            // myRank is 0-based in the reply and shown 1-based. If it is missing, a localized
            // "none" text is shown instead.
            mMyRank.text = (json.Get("myRank").GetInt() + 1) + "";
        }
        else
        {
            mMyRank.text = GetText("none_tip");
        }
    }

    private void OnFail(JsonValue json)
    {
        // The status code selects the localized message, so sc 3 looks up the key "server_sc_3".
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    #region 右侧公会奖励介绍
    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    #endregion
}
