/*
 * Runs the match tab. Once shown, it polls the match manager on a fixed interval, and on each
 * reply it rebuilds two parallel views keyed by society id: track icons and list rows, reusing
 * rows whose society dropped out. The own society gets its own icon and row, kept outside the
 * dictionaries. Its icon is capped at x 150, and anything beyond is shown by shifting the
 * othersPos container left, with the drag limit following that shift. Refresh must run before
 * polling so the entry dictionary, own id and unit are set; StopRefresh ends the polling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MedicalShipMatchPanelController : MonoBehaviour
{
    /// <summary>
    /// Track scale: a score equal to the configured unit maps to 360 units, the same factor the
    /// item classes use.
    /// </summary>
    public const float mShowDis = 360;
    public const float itemSpaceY = 110f;
    public const float selfShowPosXMax = 150f;

    public UILabel mMatchTitleLab;

    public GameObject self;
    public GameObject othersPos;
    public GameObject others;
    public GameObject flags;
    public GameObject items;
    
    public GameObject itemPre;
    public GameObject itemShowPre;
    public GameObject flagPre;
    public MedicalshipMatchDrag matchDrag;

    /// <summary>
    /// itemDic and itemShowDic hold the same keys, for other societies only; OnMatchSuccess adds,
    /// re-keys and removes entries in both together.
    /// </summary>
    private Dictionary<string, MedicalShipMatchItem> itemDic = new Dictionary<string, MedicalShipMatchItem>();
    private Dictionary<string, MedicalShipMatchItemShow> itemShowDic = new Dictionary<string, MedicalShipMatchItemShow>();

    private MedicalShipMatchItemShow selfShow;
    private MedicalShipMatchItem selfItem;

    private Dictionary<string, MedicakShipMatckInfo> matchInfoDic;
    private string mSocietyId;
    private bool isCreateFlags = false;

    private float mShowDisUnit;

    private MedicakShipMatckInfo mRankMatchInfo;
    

    /// <summary>
    /// 初始化和切换到此面板时刷新一次
    /// </summary>
    public void Refresh()
    {
        this.gameObject.SetActive(true);
        RefreshItem();
        matchInfoDic = MedicalShipManager.GetInstance().GetMatchInfoDic();
        mSocietyId = SocietyManager.GetInstance().GetSocietyInfo().societyId;
        mShowDisUnit = GlobalConfig.GetInstance().medicalShipMatckShowDisUnit;
        matchDrag.ResetPosition();
        // Each call starts another polling loop, so the toggle's off handler calls StopRefresh
        // before the tab can be shown again.
        StartCoroutine(RefreshMatch());
    }

    public void RefreshItem()
    {
        mMatchTitleLab.text = GetText("medical_ship_match_title");
    }

    private IEnumerator RefreshMatch()
    {
        float interval = GlobalConfig.GetInstance().medicalMatchRefreshInterval;
        while (true)
        {
            // Requests fresh data with OnMatchSuccess as the callback, then waits the configured
            // interval before the next request.
            MedicalShipManager.GetInstance().RefreshMatchInfo(OnMatchSuccess);
            yield return new WaitForSeconds(interval);
        }
    }

    public void StopRefresh()
    {
        StopAllCoroutines();
    }

    private void OnMatchSuccess()
    {
        //1.先找出已不在匹配信息中的item，留作复用
        List<string> cancelSocietyIds = new List<string>();
        // Collects ids that are on screen but absent from the new data; their rows become free for
        // reuse.
        foreach (string key in itemShowDic.Keys)
        {
            if (!matchInfoDic.ContainsKey(key))
            {
                cancelSocietyIds.Add(key);
            }
        }
        //2.按匹配信息刷新item，缺少的优先复用取消的item，否则新建
        int index = 0;
        // index counts every entry in enumeration order, including the own one, so the own row
        // takes its slot in the stack.
        foreach (var pai in matchInfoDic)
        {
            if (pai.Key == mSocietyId)
            {
                // 更新自身的显示
                mRankMatchInfo = pai.Value;
                if (selfShow == null)
                {
                    selfShow = MedicalShipMatchItemShow.Create(itemShowPre, self, pai.Value, index, true);
                    selfItem = MedicalShipMatchItem.Create(itemPre, items, pai.Value, index, true);
                }
                else
                {
                    selfShow.Refresh(pai.Value, index, true);
                    selfItem.Refresh(pai.Value, index, true);
                }
            }
            else
            {
                if (itemShowDic.ContainsKey(pai.Key))
                {
                    itemShowDic[pai.Key].Refresh(pai.Value, index);
                    itemDic[pai.Key].Refresh(pai.Value, index);
                }
                else
                {
                    // A freed row is refreshed and moved to the new key in both dictionaries, so
                    // no object is created while a spare one exists.
                    if (cancelSocietyIds.Count > 0)
                    {
                        MedicalShipMatchItemShow matchItemShow = itemShowDic[cancelSocietyIds[0]];
                        matchItemShow.Refresh(pai.Value, index);
                        itemShowDic.Remove(cancelSocietyIds[0]);
                        itemShowDic.Add(pai.Key, matchItemShow);

                        MedicalShipMatchItem matchItem = itemDic[cancelSocietyIds[0]];
                        matchItem.Refresh(pai.Value, index);
                        itemDic.Remove(cancelSocietyIds[0]);
                        itemDic.Add(pai.Key, matchItem);

                        cancelSocietyIds.RemoveAt(0);
                    }
                    else
                    {
                        itemShowDic.Add(pai.Key,
                            MedicalShipMatchItemShow.Create(itemShowPre, others, pai.Value, index));
                        itemDic.Add(pai.Key,
                    MedicalShipMatchItem.Create(itemPre, items, pai.Value, index));
                    }
                }
            }
            index++;
        }
        //3.将多余信息条目去除
        for (int i = 0; i < cancelSocietyIds.Count; i++)
        {
            // Rows still unused after the pass are destroyed and dropped from both dictionaries.
            DestroyImmediate(itemShowDic[cancelSocietyIds[i]].gameObject);
            DestroyImmediate(itemDic[cancelSocietyIds[i]].gameObject);
            itemShowDic.Remove(cancelSocietyIds[i]);
            itemDic.Remove(cancelSocietyIds[i]);
        }

        //4.创建阶段奖励标记（只创建一次）
        if (!isCreateFlags)
        {
            BJUtility.ClearChild(flags);
            foreach (StageRewardInfo item in MedicalShipManager.GetInstance().GetStageRewardInfo().Values)
            {
                MedicalShipMatchItemLabShow.Create(flagPre, flags, item.mPoints);
            }
            isCreateFlags = true;
        }
        // Flags line up with the own icon's height. This step and the ones below use selfShow and
        // mRankMatchInfo, which are set only when mSocietyId is among the entries.
        flags.transform.position = new Vector3(flags.transform.position.x, selfShow.transform.position.y, 0);

        //5.刷新自己的位置
        float selfNumber = mRankMatchInfo.lastScore * mShowDis / mShowDisUnit;
        //自己的显示位置不超过150
        float selfShowPosX = selfNumber > selfShowPosXMax ? selfShowPosXMax : selfNumber;
        // Worked example from the last score: with unit 5000 and lastScore 3000, the own number is
        // 216, so the icon stops at 150 and othersPos is set to -66.
        selfShow.transform.localPosition = new Vector3(selfShowPosX, selfShow.transform.localPosition.y, 0);

        //超出150的部分由othersPos左移补偿
        float othersPosX = -(selfNumber - selfShowPosX);
        othersPos.transform.localPosition = new Vector3(othersPosX, 0, 0);

        //6.从上次分数的位置移动到当前分数的位置
        float selfNumberCurrent = mRankMatchInfo.score * mShowDis / mShowDisUnit;
        // All motion takes 2 seconds in total. othersPosX ends as the final offset of whichever
        // branch runs and becomes the drag's left limit; it stays 0 when the icon never passes
        // 150. Going from 216 to a score of 3500 (252), only othersPos moves, to -102.
        if (selfNumber != selfNumberCurrent)
        {
            if (selfNumber >= selfShowPosXMax)
            {
                //已超过150，只移动othersPos
                othersPosX = -(selfNumberCurrent - selfShowPosXMax);
                othersPos.transform.DOLocalMove(new Vector3(othersPosX, 0, 0), 2f);
            }
            else
            {
                if (selfNumberCurrent <= selfShowPosXMax)
                {
                    //未超过150，只移动自己
                    selfShow.transform.DOLocalMove(new Vector3(selfNumberCurrent, selfShow.transform.localPosition.y, 0), 2);
                }
                else
                {
                    //先移动自己到150，再移动othersPos，按距离分配时间
                    float length1 = selfShowPosXMax - selfNumber;
                    // The split case shares the 2 seconds by distance. From 72 to 216, length1 is
                    // 78 and length2 is 66, so the icon takes about 1.08 s to reach 150 and
                    // othersPos then takes about 0.92 s to reach -66.
                    float length2 = selfNumberCurrent - selfShowPosXMax;
                    othersPosX = -length2;
                    selfShow.transform.DOLocalMove(new Vector3(selfShowPosXMax, selfShow.transform.localPosition.y, 0),
                        length1 / (length1 + length2) * 2).OnComplete(() =>
                        {
                            othersPos.transform.DOLocalMove(new Vector3(othersPosX, 0, 0),
                                length2 / (length1 + length2) * 2);

                        });
                }
            }
        }
        //设置拖动的左边界
        matchDrag.SetLeftLimit(othersPosX);
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }


}
