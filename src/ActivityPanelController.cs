/*
 * Shows the running events as pages of a book, one event per page, in the order ActivityManager's
 * dictionary yields them. Init snapshots the events, fills the first page and wires the buttons. A
 * flip copies the outgoing content onto a half-page overlay, updates the real page underneath,
 * then plays two chained one-second rotations; canFlip blocks flips until the second ends.
 * mNormalTime and mHalfPageTime are the end times behind the main and overlay countdowns, which
 * InitTimeLab recomputes when Timer calls it.
 */
#region

using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

public class ActivityPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/Activity/Panel_Activity";

    public UILabel mTitle;
    public UILabel mTime;
    public UILabel mDesc;
    public ActivityPictureController mLeftTex;
    public ActivityPictureController mRightTex;

    public GameObject mPageIconPre;
    public UIGrid mPageGrid;

    public GameObject mCloseBtn;
    public GameObject mFrontBtn;
    public GameObject mNextBtn;

    public GameObject mLeftHalfPage;
    public UILabel mLeftHalfPageTitle;
    public ActivityPictureController mLeftHalfPageTex;
    public GameObject mRightHalfPage;
    public ActivityPictureController mRightHalfPageTex;
    public UILabel mRightHalfPageTime;

    private List<ActivityItemInfo> mActivityList;
    private List<UISprite> mPageIconList = new List<UISprite>();
    private int mNormalTime;
    private int mHalfPageTime;
    private int mIndex;
    private bool canFlip;

    public static ActivityPanelController Create()
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        ActivityPanelController script = obj.GetComponent<ActivityPanelController>();
        script.Init();
        return script;
    }

    private void Init()
    {
        // The list is a copy, so events added or expired in ActivityManager after the panel opens
        // are not reflected here.
        mActivityList = ActivityManager.GetInstance().GetConfigDic().Values.ToList();
        if (mActivityList.Count == 0)
        {
            // With no running events the panel ends at once; OnEnd ignores its argument, so null
            // is accepted.
            OnEnd(null);
            return;
        }
        int id = mActivityList[0].eventId;
        mTitle.text = GetText("activity_name_" + id);
        mDesc.text = GetText("activity_detail_" + id);
        mDesc.GetComponent<TypewriterEffect>().ResetToBeginning();
        mLeftTex.Refresh(mActivityList[0], true);
        mRightTex.Refresh(mActivityList[0], false);
        mNormalTime = (int)mActivityList[0].endTime;
        mIndex = 0;
        canFlip = true;
        InitPageIcon();
        // mHalfPageTime is still 0 here, so the overlay countdown shows the "end" text until a
        // flip sets it, given a positive current time.
        Timer.Create(gameObject, InitTimeLab).StartTimer();
        UIEventListener.Get(mCloseBtn).onClick = OnEnd;
        UIEventListener.Get(mFrontBtn).onClick = OnFrontPage;
        UIEventListener.Get(mNextBtn).onClick = OnNextPage;

    }

    private void InitPageIcon()
    {
        mPageIconList.Clear();
        for (int i = 0; i < mActivityList.Count; i++)
        {
            UISprite sprite = NGUITools.AddChild(mPageGrid.gameObject, mPageIconPre).GetComponent<UISprite>();
            mPageIconList.Add(sprite);
        }
        mPageGrid.repositionNow = true;
        RefreshPageIcon();
    }

    private void InitTimeLab(float time)
    {
        int timeNow = (int)GameManager.GetInstance().GetCurrentTime();
        // Example: mNormalTime 1000 and timeNow 940 give 60, which is formatted; timeNow 1000
        // gives 0 and shows the "end" text.
        int timeLeft = mNormalTime - timeNow;
        if (timeLeft <= 0)
        {
            mTime.text = GetText("end");
        }
        else
        {
            mTime.text = Timer.GetFormatTime(timeLeft);
        }

        timeLeft = mHalfPageTime - timeNow;
        if (timeLeft <= 0)
        {
            mRightHalfPageTime.text = GetText("end");
        }
        else
        {
            mRightHalfPageTime.text = Timer.GetFormatTime(timeLeft);
        }
    }

    private void OnFrontPage(GameObject go)
    {
        // Ignored on the first page or while a flip is still animating.
        if (mIndex == 0 || !canFlip)
        {
            return;
        }
        canFlip = false;
        //复制数据
        mLeftHalfPage.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        mLeftHalfPageTex.Refresh(mActivityList[mIndex], true);
        mLeftHalfPageTitle.text = mTitle.text;
        //刷新数据
        mIndex--;
        int id = mActivityList[mIndex].eventId;
        mTitle.text = GetText("activity_name_" + id);
        mDesc.text = GetText("activity_detail_" + id);
        mDesc.GetComponent<TypewriterEffect>().ResetToBeginning();
        mLeftTex.Refresh(mActivityList[mIndex], true);
        mRightHalfPageTex.Refresh(mActivityList[mIndex], false);
        // The right overlay already gets the incoming page's picture and end time; it rotates into
        // view in the second tween.
        SetRightHalfTime((int)mActivityList[mIndex].endTime);
        //翻页动画

        //左半页先翻过去
        mLeftHalfPage.transform.DOLocalRotateQuaternion(Quaternion.Euler(0f, 90f, 0f), 1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            // The page indicator moves when the first half of the flip completes, not when the
            // button is pressed.
            RefreshPageIcon();
            //右半页后翻过来
            mRightHalfPage.transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, 0f), 1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // Once the overlay lies flat, the real right half takes the same content and the
                // overlay is turned back edge-on at 90 degrees, hidden until the next flip.
                mRightTex.Refresh(mActivityList[mIndex], false);
                SetNormalTime((int)mActivityList[mIndex].endTime);
                mRightHalfPage.transform.localRotation = Quaternion.Euler(0, 90f, 0);
                // canFlip is restored only here, after both tweens, so a press during the two
                // seconds is dropped.
                canFlip = true;
            });
        });
    }

    private void OnNextPage(GameObject go)
    {
        if (mIndex == mActivityList.Count - 1 || !canFlip)
        {
            return;
        }
        canFlip = false;
        //复制数据
        mRightHalfPage.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // The right overlay faces front with the outgoing page's picture and end time; mNormalTime
        // is read before SetNormalTime below overwrites it.
        mRightHalfPageTex.Refresh(mActivityList[mIndex], false);
        SetRightHalfTime(mNormalTime);
        //刷新数据
        mIndex++;
        int id = mActivityList[mIndex].eventId;
        // Under the overlay the real right half already shows the next event, while its title and
        // left picture go onto the still edge-on left overlay; mTitle keeps the old title until
        // the flip ends.
        mRightTex.Refresh(mActivityList[mIndex], false);
        mLeftHalfPageTitle.text = GetText("activity_name_" + id);
        mDesc.text = GetText("activity_detail_" + id);
        mDesc.GetComponent<TypewriterEffect>().ResetToBeginning();
        mLeftHalfPageTex.Refresh(mActivityList[mIndex], true);
        SetNormalTime((int)mActivityList[mIndex].endTime);
        //翻页动画

        //右背面先翻过来
        mRightHalfPage.transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 90f, 0), 1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            RefreshPageIcon();
            //左半页后翻过来
            mLeftHalfPage.transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 180f, 0f), 1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // The real left half catches up with the overlay, then the overlay is parked
                // edge-on at 90 degrees.
                mLeftTex.Refresh(mActivityList[mIndex], true);
                mTitle.text = mLeftHalfPageTitle.text;
                mLeftHalfPage.transform.localRotation = Quaternion.Euler(0, 90f, 0);
                canFlip = true;
            });
        });
    }

    private void SetNormalTime(int time)
    {
        mNormalTime = time;
        int timeLeft = mNormalTime - (int)GameManager.GetInstance().GetCurrentTime();
        if (timeLeft <= 0)
        {
            mTime.text = GetText("end");
        }
        else
        {
            mTime.text = Timer.GetFormatTime(timeLeft);
        }
    }

    private void SetRightHalfTime(int time)
    {
        mHalfPageTime = time;
        int timeLeft = mHalfPageTime - (int)GameManager.GetInstance().GetCurrentTime();
        if (timeLeft <= 0)
        {
            mRightHalfPageTime.text = GetText("end");
        }
        else
        {
            mRightHalfPageTime.text = Timer.GetFormatTime(timeLeft);
        }
    }

    private void RefreshPageIcon()
    {
        // Highlights only the icon at mIndex; the icons were created one per event in list order.
        for (int i = 0; i < mPageIconList.Count; i++)
        {
            if (i == mIndex)
            {
                mPageIconList[i].spriteName = "Page-blue";
            }
            else
            {
                mPageIconList[i].spriteName = "Page-gray";
            }
        }
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    private void OnEnd(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
