/*
 * Shows the reward for a cured special patient in two stages on one panel. The buff stage lists
 * the buffs, the patient icon, the reward level and an animated gift box, and tapping the box asks
 * the server for the reward. On success the reward items are listed, the panel switches to the
 * reward stage, the buff reward is removed from PatientManager and the main UI is refreshed.
 * ChangeContent keeps exactly one of the two stages active.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SpecialPatientRewardPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/SpecialPatient/Panel_SpecialPatientReward";
    
    public UILabel cureDes;
    // 在获取礼箱前的界面 buff奖励界面
    public GameObject buffContent;
    public UISprite patientIcon;
    public UIGrid buffParent;
    public GameObject buffPre;
    public GameObject boxBtn;
    public UILabel boxLevelLabel;
    public UILabel openBoxLabel;
    public GameObject box;
    public GameObject ribbon;

    // 在获取礼箱后的界面 实际的奖励物品界面
    public GameObject rewardContent;
    public UIGrid rewardParent;
    public GameObject rewardPre;

    private BuffRewardInfo mInfo;

    /// <summary>
    /// mInfo is assigned before Init because Init reads it straight away.
    /// </summary>
    public static SpecialPatientRewardPanelController Create(BuffRewardInfo info)
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        SpecialPatientRewardPanelController script = obj.GetComponent<SpecialPatientRewardPanelController>();
        script.mInfo = info;
        script.Init();

        return script;
    }

    private void Init()
    {
        openBoxLabel.text = LanguageManager.GetInstance().GetText("open_box_tip");

        var buffConfig = mInfo.buffConfigs;
        for (int i = 0; i < buffConfig.Count; i++)
        {
            GameObject buffObj = NGUITools.AddChild(buffParent.gameObject, buffPre);
            PatientBuffItem buffScript = buffObj.GetComponent<PatientBuffItem>();
            buffScript.Init(buffConfig[i]);
        }

        // The icon sprite is named by the numeric patient type, and MakePixelPerfect resizes the
        // icon to that sprite's own size.
        patientIcon.spriteName = (int)mInfo.patientType + string.Empty;
        patientIcon.MakePixelPerfect();
        // rewardLevel is the only argument given to the localized format text, and the box label
        // shows it as well.
        cureDes.text = string.Format(LanguageManager.GetInstance().GetText("special_patient_reward_tip"), mInfo.rewardLevel);
        boxLevelLabel.text = mInfo.rewardLevel + string.Empty;

        UIEventListener.Get(boxBtn).onClick = OnBoxBtn;

        // The panel always opens on the buff stage; the reward stage stays hidden until the server
        // replies.
        ChangeContent(true);
        StartCoroutine(OpenAnim());
    }

    /// <summary>
    /// Everything is hidden for 0.3s. Then the ribbon slides in from x -1000 over 0.5s. After
    /// another 0.3s the box drops from y 450 with a 1.5s bounce, and the open label appears when
    /// the drop ends, about 2.1s after the start.
    /// </summary>
    private IEnumerator OpenAnim()
    {
        openBoxLabel.gameObject.SetActive(false);
        ribbon.SetActive(false);
        box.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        ribbon.transform.localPosition = new Vector3(-1000, 0);
        box.transform.localPosition = new Vector3(0, 450);
        ribbon.SetActive(true);
        box.SetActive(true);
        ribbon.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(DG.Tweening.Ease.OutBack);
        yield return new WaitForSeconds(0.3f);
        box.transform.DOLocalMove(Vector3.zero, 1.5f).SetEase(DG.Tweening.Ease.OutBounce).OnComplete(() =>
        {
            openBoxLabel.gameObject.SetActive(true);
        });
    }

    private void ChangeContent(bool isShowBuff)
    {
        buffContent.SetActive(isShowBuff);
        rewardContent.SetActive(!isShowBuff);
    }

    /// <summary>
    /// Command 22315 sends this reward's id; the panel changes only when GetRewardSuccess runs.
    /// </summary>
    private void OnBoxBtn(GameObject go)
    {
        SocketNetCommand command = new SocketNetCommand(22315, GetRewardSuccess);
        command.AddField("rewardId", mInfo.id);
        SocketDelayManager.Instance.SendDelay(command);
    }

    private void GetRewardSuccess(JsonValue json)
    {
        // ProcessCurrency turns the reply into a RewardInfo, and its items fill the reward grid
        // below.
        RewardInfo reward = KnapsackManager.GetInstance().ProcessCurrency(json);
        MainLineManager.GetInstance().AddMainLineNewEquip(json);
        for (int i = 0; i < reward.GetItems().Count; i++)
        {
            GameObject item = NGUITools.AddChild(rewardParent.gameObject, rewardPre);
            KnapsackItemController script = item.GetComponent<KnapsackItemController>();
            script.RefreshAdd(reward.GetItems()[i], 0);
        }

        WeakTip.CreateRewardAndCostTip(reward);
        // The reward stage is switched on only after its grid is filled, so it opens already
        // populated.
        ChangeContent(false);
        // Removing the buff reward by id comes before the main UI refresh, so the refresh no
        // longer sees it.
        PatientManager.GetInstance().RemoveBuffReward(mInfo.id);
        MainUIController.instance.RefreshBuffReward();
    }
}
