/*
 * Renders one challenge level entry on the challenge map and handles taps on it. Init builds the
 * name, asks ChallengeManager whether the previous level is cleared, and compares the player's
 * level with the unlock level. Refresh then picks one of three looks: locked, cleared with stars,
 * or unlocked but not yet cleared. Only the last look starts PlaneToPos, which moves the plane
 * under this item and tweens it into place. A tap either shows a tip for the first blocking
 * condition, or scrolls the panel toward the item and calls del with the level id.
 */
using Newtonsoft.Json;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChallengeLevelItemControl : MonoBehaviour
{
    /// <summary>
    /// Earned stars use the normal atlas and unearned stars use the gray atlas; Init loads both.
    /// </summary>
    public const string NORMAL_ATLAS = "Atlas/GUI/GrayImage/GrayImageAtlas";
    public const string GRAY_ATLAS = "Atlas/GUI/GrayImage/GrayImageGrayAtlas";

    public UILabel levelName;
    public UILabel bottomLevelName;
    public UISprite bottomSprite;
    public GameObject levelItem;
    public GameObject lockIcon;
    public GameObject unlockIcon;
    public GameObject starParent;
    public GameObject[] stars;
    public GameObject plane;
    public GameObject buoy;
    public Transform planePos;
    public UIScrollView scrollView;
    public SpringPanel springPanel;

    private UIAtlas normalAtlas;
    private UIAtlas grayAtlas;

    private ChallengeConfig mConfig;
    /// <summary>
    /// Init caches both checks and OnClickItem reads them again, so a tap uses the state from the
    /// last Init.
    /// </summary>
    private bool isPreviousClear;
    private bool isLevelReached;

    /// <summary>
    /// ChallengeMapControl sets this after Init; OnClickItem scrolls and reports only when it is
    /// set.
    /// </summary>
    public SystemDelegate.IntDelegate del;

    public void Init(ChallengeConfig config)
    {
        mConfig = config;

        // Both labels get the same text; Refresh decides which one is visible.
        string name = "【" + mConfig.cId + "】" + LanguageManager.GetInstance().GetText("challenge_name_" + mConfig.cId);
        levelName.text = name;
        bottomLevelName.text = name;

        isPreviousClear = ChallengeManager.GetInstance().IsClearPreviousGate(mConfig.cId);
        // The level counts as reached when the unlock level is at most the player's level, e.g.
        // unlock 10 with player level 10 passes.
        isLevelReached = config.unlockLevel <= PlayerInfo.GetInstance().GetLevel();

        normalAtlas = Resources.Load<UIAtlas>(NORMAL_ATLAS);
        grayAtlas = Resources.Load<UIAtlas>(GRAY_ATLAS);

        // The item is unlocked only when both checks pass. A stored record supplies the star
        // count; without one, the level is unlocked but uncleared, which Refresh draws as the
        // current level.
        if (config != null && isPreviousClear && isLevelReached)
        {
            ChallengeLevelInfo levelInfo = ChallengeManager.GetInstance().GetChallengeLevelById(config.cId);
            if (levelInfo != null)
            {
                Refresh(true, levelInfo.star);
            }
            else
            {
                Refresh(true);
            }
        }
        else
        {
            Refresh(false);
        }

        UIEventListener.Get(gameObject).onClick = OnClickItem;
    }

    private void Refresh(bool isUnlock, int starNum = 0)
    {
        bool isStarExit = (starNum > 0);
        if (!isUnlock)
        {
            bottomSprite.spriteName = "TZMS-Level-Unopened";
            starParent.SetActive(false);
        }
        else if (isStarExit)
        {
            bottomSprite.spriteName = "TZMS-Level-Clearance";
            starParent.SetActive(true);
        }
        else
        {
            // This is the current-level look: levelItem is hidden and the plane coroutine starts.
            // Nothing in this class turns levelItem back on.
            bottomSprite.spriteName = "TZMS-Level-current";
            StartCoroutine(PlaneToPos());
            starParent.SetActive(false);
            levelItem.SetActive(false);
        }
        // Only the current-level look shows bottomLevelName; the locked and cleared looks show
        // levelName.
        levelName.gameObject.SetActive(isStarExit || !isUnlock);
        bottomLevelName.gameObject.SetActive(isUnlock && !isStarExit);
        lockIcon.SetActive(!isUnlock);
        unlockIcon.SetActive(isUnlock);

        if (isUnlock && starNum > 0)
        {
            // The count is clamped so it cannot index past the array, e.g. 5 stars with 3 sprites
            // lights all 3.
            if (starNum > stars.Length)
            {
                starNum = stars.Length;
            }
            int i = 0;
            for (; i < starNum; ++i)
            {
                stars[i].GetComponent<UISprite>().atlas = normalAtlas;
            }
            // j starts where the lit stars stopped, so with 2 of 3 stars only index 2 turns gray.
            for (int j = i; j < stars.Length; ++j)
            {
                stars[j].GetComponent<UISprite>().atlas = grayAtlas;
            }
        }
    }

    /// <summary>
    /// The checks run in order, previous gate first and then player level; the first one that fails
    /// shows its tip and stops the tap.
    /// </summary>
    private void OnClickItem(GameObject go)
    {
        if (!isPreviousClear)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("pass_previous_gate_tip"));
            return;
        }
        if (!isLevelReached)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("upgrade_des"), mConfig.unlockLevel));
            return;
        }
        if (del != null)
        {
            // The item position is taken in the scroll view's local space and shifted 195 on x,
            // and a negative result is clamped to 0. When x exceeds 640 times the map count, an
            // extra map background is added through mainUICtr before the spring moves there.
            Vector3 vp = scrollView.transform.InverseTransformPoint(go.transform.position) + new Vector3(195f, 0f);
            if (vp.x < 0)
            {
                vp.x = 0;
            }
            else if (vp.x > 640 * ChallengeManager.GetInstance().GetMapCount())
            {
                ChallengeManager.GetInstance().mainUICtr.AddBackground();
            }

            // The spring panel animates toward minus x, and del runs right away without waiting
            // for the spring to finish.
            springPanel.target = new Vector3(-vp.x, 0);
            springPanel.enabled = true;

            del(mConfig.cId);
        }
    }

    /// <summary>
    /// Waits a frame, places the plane at a fixed local spot under this item and hides the buoy. It
    /// then waits another frame, plays the helicopter sound and tweens the plane to planePos over 3
    /// seconds. The buoy reappears when the tween completes.
    /// </summary>
    IEnumerator PlaneToPos()
    {
        yield return 1;
        plane.transform.localPosition = new Vector3(380f, 530f);
        plane.transform.SetParent(transform);
        buoy.SetActive(false);

        yield return 1;
        Audio2DManager.instance.PlaySound(Resources.Load<AudioClip>("Audio/sound_effect/helicopter"));
        plane.transform.DOLocalMove(planePos.localPosition, 3f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            buoy.SetActive(true);
        });
    }
}
