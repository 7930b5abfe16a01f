/*
 * Presents a special patient offer built from a SpecialPatientInfo, with one buff item per buff,
 * localized texts, a patient animation, and receive and refuse buttons. Receiving creates the
 * patient locally unless a challenge is running. Refusing first tells the server and closes only
 * when the reply arrives. Either way the panel broadcasts msg_center_destroy with the notice id
 * before ending, so listeners can drop the matching notice.
 */
using UnityEngine;

public class SpecialPatientPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/SpecialPatient/Panel_SpecialPatient";

    public SpriteRendererAnimation patientAnim;
    public UIGrid buffParent;
    public GameObject buffPre;
    public UILabel specialPatientReceiveTip;

    public GameObject receiveBtn;
    public UILabel receiveBtnLabel;
    public GameObject refuseBtn;
    public UILabel refuseBtnLabel;

    private SpecialPatientInfo mInfo;

    /// <summary>
    /// mInfo must be set before Init, which reads it at once; unlike the tip panels, this object is
    /// not given a parent here.
    /// </summary>
    public static SpecialPatientPanelController Create(SpecialPatientInfo info)
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        SpecialPatientPanelController script = obj.GetComponent<SpecialPatientPanelController>();
        script.mInfo = info;
        script.Init();

        return script;
    }

    private void Init()
    {
        foreach (var buff in mInfo.buffConfig.Values)
        {
            GameObject buffObj = NGUITools.AddChild(buffParent.gameObject, buffPre);
            PatientBuffItem buffScript = buffObj.GetComponent<PatientBuffItem>();
            buffScript.Init(buff);
        }

        // repositionNow has NGUI lay the buff items out on the grid's next update instead of at
        // once.
        buffParent.repositionNow = true;
        receiveBtnLabel.text = LanguageManager.GetInstance().GetText("receive_patient_tip");
        refuseBtnLabel.text = LanguageManager.GetInstance().GetText("refuse_patient_tip");
        specialPatientReceiveTip.text = LanguageManager.GetInstance().GetText("special_patient_receive_tip");
        InitPatientAnim();

        UIEventListener.Get(receiveBtn).onClick = OnReceive;
        UIEventListener.Get(refuseBtn).onClick = OnRefuse;
    }

    private void InitPatientAnim()
    {
        // Picks the sprite sheet from the patient type: take the remainder after 31000, divide it
        // by 5 and round up. A remainder of 7 gives 1.4, which rounds up to Character_2.
        string fileName = "Character_" + Mathf.CeilToInt(1f * ((int)mInfo.patientType_ % 31000) / 5f);
        string aniKey = (int)mInfo.patientType_ + "qz0";

        // The prefab sprite's size is read before Play replaces the frames, so it can be compared
        // with the new first frame.
        Rect rect = patientAnim.gameObject.GetComponent<SpriteRenderer>().sprite.rect;
        var spriteList = patientAnim.Play(fileName, aniKey, true);
        // 暂时根据每帧动画贴图的宽高位置自动适配
        if (spriteList.Count > 0)
        {
            Rect _rect = spriteList[0].rect;
            patientAnim.GetComponent<SpriteRenderer>().sprite = spriteList[0];
            // Moves the sprite by half the width difference on x and by the height difference on
            // y; going from 100x120 to 80x150 moves it 10 right and 30 up.
            patientAnim.transform.localPosition += new Vector3((rect.width - _rect.width) / 2
                                                            , _rect.height - rect.height);
        }
    }

    // 接受请求
    private void OnReceive(GameObject go)
    {
        // During a challenge the panel stays open and only shows a weak tip.
        if (ChallengeManager.GetInstance().isChallenging)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_challenge"));
            return;
        }

        PatientManager.GetInstance().CreateSpecialPatient(mInfo);
        CloseBroadcast();
        OnEnd();
    }

    // 拒绝请求
    // 拒绝请求跟广播都可以关闭抽奖Panel
    // 比如该Panel处于打开状态时会获得新的抽奖信息显示会已经存在的Panel顶掉
    // 所以关闭时要根据id判断该关闭广播是否看属于请求的特殊病人Panel
    private void OnRefuse(GameObject go)
    {
        // Command 22317 carries the notice id, and the panel does not close until RefuseSuccess
        // runs.
        SocketNetCommand command = new SocketNetCommand(22317, RefuseSuccess);
        command.AddField("noticeId", mInfo.noticeId);
        SocketDelayManager.Instance.SendDelay(command);
    }

    private void RefuseSuccess(JsonValue json)
    {
        CloseBroadcast();
        OnEnd();
    }

    private void CloseBroadcast()
    {
        // Appending string.Empty turns a null notice id into an empty string before it is
        // broadcast.
        EventNotificationCenter.GetInstance().Broadcast<string, string>("msg_center_destroy", MsgEvent.SpecialPatient, mInfo.noticeId + string.Empty);
    }

    private void OnEnd()
    {
        // Closing goes through UIComponent.End rather than destroying the object directly.
        GetComponent<UIComponent>().End();
    }
}
