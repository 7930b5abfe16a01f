/*
 * Shows one score milestone on the reward panel. Each milestone offers two reward choices, and the
 * player may pick one. Init fills the row from a StageRewardInfo and reports to the panel whether
 * the milestone is reached and still unchosen. Clicking a choice marks it and broadcasts the
 * milestone score and the chosen item type. After a claim, PlayGetAnim runs two coroutines side by
 * side: one blinks the divider lines, and the other grows a line, redraws the row through Init and
 * pops the reward tip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SmileUtil;

public class MedicalShipRewardInfo : MonoBehaviour
{
    public UILabel needScore;

    public GameObject rewardOne;
    public UISprite rewardOneSprite;
    public UILabel rewardOneNum;
    public GameObject rewardOneSelected;
    public GameObject rewardOneSelectedFrame;
    public UISprite rewardOneBg;

    public GameObject rewardTwo;
    public UISprite rewardTwoSprite;
    public UILabel rewardTwoNum;
    public GameObject rewardTwoSeleted;
    public GameObject rewardTwoSelectedFrame;
    public UISprite rewardTwoBg;

    public UISprite Bg;
    public GameObject SLine1;
    public GameObject SLine2;
    public UILabel LineLab;

    public GameObject line;
    public GameObject rewardPos;

    /// <summary>
    /// Resource paths for the coloured and greyed item icon atlases. They are loaded on each Init
    /// call.
    /// </summary>
    public const string NORMAL_ATLAS = "Atlas/GUI/resource/resourceAtlas";
    public const string GRAY_ATLAS = "Atlas/GUI/resource/resourceGrayAtlas";

    private KnapsackItem knaspRewardOne;
    private KnapsackItem knaspRewardTwo;

    /// <summary>
    /// Item type of the reward the player last clicked. nextAnim compares it with both rewards to
    /// decide which tip to show.
    /// </summary>
    private int type;
    private int isGet;
    StageRewardInfo mInfo;

    /// <summary>
    /// Returns false when the player's score is below this milestone. In that case the row stays
    /// locked and the reward fields are not set. It also returns false for a milestone that is
    /// reached but already chosen. It returns true only when the milestone is reached and no choice
    /// is stored, which is the case the panel counts as claimable.
    /// </summary>
    public bool Init(StageRewardInfo config)
    {
        mInfo = config;
        JsonValue rItem = config.mRewardJson;
        LineLab.text = needScore.text = config.mPoints.ToString();
        List<KnapsackItem> knaInfo = config.mReward.GetItems();

        int tmpType = config.mType;
        UIAtlas normalAtlas = Resources.Load<UIAtlas>(NORMAL_ATLAS);
        UIAtlas grayAtlas = Resources.Load<UIAtlas>(GRAY_ATLAS);

        // An unselected stage hides both selected markers. Once a type is stored, both divider
        // lines are shown and the colliders are turned off, so a claimed choice cannot be clicked
        // again.
        if (tmpType == (int)ShipStageType.unselect)
        {
            rewardOneSelected.SetActive(false);
            rewardTwoSeleted.SetActive(false);
        }
        else
        {
            SLine1.SetActive(true);
            SLine2.SetActive(true);
            rewardTwo.GetComponent<BoxCollider>().enabled = (false);
            rewardOne.GetComponent<BoxCollider>().enabled = (false);
        }
        if (config.mPoints <= MedicalShipManager.GetInstance().GetScore())
        {
            Bg.spriteName = "YSJBS-Button-container";
            // Reached milestones get a red outline on the score, and locked ones get a blue
            // outline. The colour channels are given as 0–255 values divided by 255.
            needScore.effectColor = new Color(179.0f/255, 0f / 255, 8.0f/255);
            rewardOneBg.gameObject.SetActive(true);
            rewardTwoBg.gameObject.SetActive(true);

        }
        else
        {
            Bg.spriteName = "YSJBS-Button-container3";
            needScore.effectColor = new Color(36.0f/255, 75.0f/255, 125.0f/255);
            rewardOneBg.gameObject.SetActive(false);
            rewardTwoBg.gameObject.SetActive(false);
            rewardOneNum.text = "";
            rewardTwoNum.text = "";
            // Returning here skips the click handlers, so rewards on locked milestones cannot be
            // chosen.
            return false;
        }

        bool isGray = tmpType == (int)ShipStageType.unselect;

        // The stage's reward must hold at least two items. Only the first two are shown.
        knaspRewardOne = knaInfo[0];
        knaspRewardTwo = knaInfo[1];

        rewardOneSelectedFrame.SetActive(tmpType == (int)knaspRewardOne.type);
        rewardTwoSelectedFrame.SetActive(tmpType == (int)knaspRewardTwo.type);

        // While the choice is open, both icons use the coloured atlas. After a choice both switch
        // to grey, and the branch below restores colour only on the icon whose type matches the
        // stored choice.
        rewardOneSprite.atlas = isGray ? normalAtlas : grayAtlas;
        rewardTwoSprite.atlas = isGray ? normalAtlas : grayAtlas;

        if (KnapsackTools.isEquip(knaspRewardOne.type))
        {
            EquipConfig cfg = EquipManager.GetEquipConfig((int)knaspRewardOne.type);
            // Equipment icons are named by the type's last digit, so type 1023 uses sprite "3".
            // The background frame is chosen from the equipment config's quality, for example
            // "Floor-2". Other items use the full type number as the sprite name.
            rewardOneSprite.spriteName = ((int)knaspRewardOne.type % 10).ToString();

            rewardOneBg.GetComponent<UISprite>().spriteName = "Floor-" + (int)cfg.Quiality;
        }
        else
        {
            rewardOneSprite.spriteName = ((int)knaspRewardOne.type).ToString();
        }
        rewardOneNum.text = knaspRewardOne.num.ToString();
        rewardOneSprite.MakePixelPerfect();
        // MakePixelPerfect resets the sprite to its native size, and the scale then shrinks it to
        // 75% of that.
        rewardOneSprite.transform.localScale = new Vector3(.75f, .75f, .75f);
        if (tmpType == (int)knaspRewardOne.type)
        {
            rewardOneSprite.atlas = normalAtlas;
        }

        if (KnapsackTools.isEquip(knaspRewardTwo.type))
        {
            EquipConfig cfg = EquipManager.GetEquipConfig((int)knaspRewardTwo.type);
            rewardTwoSprite.spriteName = ((int)knaspRewardTwo.type % 10).ToString();
              rewardTwoBg.GetComponent<UISprite>().spriteName = "Floor-" + (int)cfg.Quiality;
        }
        else
        {
            rewardTwoSprite.spriteName = ((int)knaspRewardTwo.type).ToString();
        }
        rewardTwoNum.text = knaspRewardTwo.num.ToString();
        rewardTwoSprite.MakePixelPerfect();
        rewardTwoSprite.transform.localScale = new Vector3(.75f, .75f, .75f);
        if (tmpType == (int)knaspRewardTwo.type)
        {
            rewardTwoSprite.atlas = normalAtlas;
        }
        UIEventListener.Get(rewardOne).onClick = ChooseTheOneReward;
        UIEventListener.Get(rewardTwo).onClick = ChooseTheTwoReward;

        return isGray;
    }
    public void PlayGetAnim()
    {
        StartCoroutine(GetAnim());
        // Both coroutines start in the same frame. The blinking takes 7 × 0.2 s = 1.4 s. nextAnim
        // redraws the row at about 0.65 s, while the blinking is still running.
        StartCoroutine(nextAnim());
    }
    IEnumerator GetAnim()
    {
        // Fades the score label to fully transparent over 0.6 s while the lines blink.
        TweenAlpha.Begin(needScore.gameObject, .6f, 0, 0).PlayForward();

        int times = 7;
        bool change = false;
        while (times > 0)
        {
            // Alternates the two lines seven times, starting with SLine1 on. Both lines end
            // visible.
            SLine1.SetActive(!change);
            SLine2.SetActive(change);
            times--;
            change = !change;
            yield return new WaitForSeconds(.2f);
        }
        SLine1.SetActive(true);
        SLine2.SetActive(true);

    }

    IEnumerator nextAnim()
    {
        yield return new WaitForSeconds(.55f);
        line.gameObject.SetActive(true);
        // Scales the line's height to zero so that it grows to full height over 0.1 s.
        line.transform.localScale = new Vector3(1, 0, 1);
        LeanTween.scaleY(line.gameObject, 1, 0.1f);
        yield return new WaitForSeconds(.1f);
        
        if (type == (int)knaspRewardOne.type)
        {
            // Init re-reads mInfo so that the row reflects the stage's current stored type. The
            // tip then appears at rewardPos for whichever reward matches the clicked type.
            Init(mInfo);
            yield return new WaitForSeconds(.05f);
            KnapTipChildController.Create(rewardPos, knaspRewardOne, true);
        }
        else if (type == (int)knaspRewardTwo.type)
        {
            Init(mInfo);
            yield return new WaitForSeconds(.05f);
            KnapTipChildController.Create(rewardPos, knaspRewardTwo, true);
        }
        // Fades the score label back in, and fades the line out over one second.
        TweenAlpha.Begin(needScore.gameObject, .6f, 1, 0).PlayForward();
        TweenAlpha.Begin(line, 1, 0, 0).PlayForward();

    }


    void ChooseTheOneReward(GameObject go)
    {
        rewardOneSelected.SetActive(true);
        rewardTwoSeleted.SetActive(false);
        type = (int)knaspRewardOne.type;
        // The first argument is the milestone's points threshold, read back from the label that
        // Init filled from mPoints. The panel keys its selections by this value.
        EventNotificationCenter.GetInstance().Broadcast<int,int>("get_reward_select_info", int.Parse(needScore.text), type);
    }

    void ChooseTheTwoReward(GameObject go)
    {
        rewardOneSelected.SetActive(false);
        rewardTwoSeleted.SetActive(true);
        type = (int)knaspRewardTwo.type;
        EventNotificationCenter.GetInstance().Broadcast<int, int>("get_reward_select_info", int.Parse(needScore.text), type);
    }
}
