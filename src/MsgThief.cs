/*
 * Shows a thief-raid message in one of two modes chosen by isAttack. When it is false the player
 * was raided, and the dialog gets cancel and revenge buttons plus an alarm; when it is true it
 * shows only an acknowledge button. Texts come from localization keys picked by the mode and the
 * raid type, and the money value is embedded in rich-text markup. Every button closes through End,
 * which shows a forgive tip unless isTip was cleared. OnDestroy stops the alarm if one was
 * created.
 */
using UnityEngine;

/// <summary>
/// 小偷信息消息框
/// 分“被反击成功”和“遭到攻击并且被金钱补偿”两种
/// </summary>
public class MsgThief : MonoBehaviour
{
    /// <summary> 预制路径 </summary>
    public const string PREFAB_PATH = "GuiPrefab/MsgCenter/MsgThief";

    /// <summary> 标题 </summary>
    public UILabel title;
    /// <summary> 文本 </summary>
    public RichDialogBaseNGUI middleText;
    /// <summary> UIObj </summary>
    public GameObject BeAttackedObj;
    /// <summary> 取消标签 </summary>
    public UILabel cancelLabel;
    /// <summary> 取消按钮 </summary>
    public GameObject cancelBtn;
    /// <summary> 反击标签 </summary>
    public UILabel revengeLabel;
    /// <summary> 反击按钮 </summary>
    public GameObject revengeBtn;
    /// <summary> 知道按钮标签 </summary>
    public UILabel iKnowBtnLab;
    /// <summary> 知道按钮 </summary>
    public GameObject iKnowBtn;
    
    /// <summary> 贴图L </summary>
    public UISprite sprL;
    /// <summary> 贴图R </summary>
    public UISprite sprR;
   
    /// <summary> 入侵信息 </summary>
    private ThiefAttackInfo _info;
    /// <summary> 报警器 </summary>
    AlarmPanelController _alarm;
    /// <summary> 是否是主动 </summary>
    private bool             _isAttack;        
    
    /// <summary>
    /// Decides whether End shows the forgive tip. The acknowledge button clears it, and revenge
    /// sets it from the tricky manager's cooldown flag.
    /// </summary>
    private bool isTip = true;

    /// <summary>
    /// 创建消息框
    /// </summary>
    public static MsgThief Create(ThiefAttackInfo info, bool isAttack = false)
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        
        MsgThief msgCtrl = obj.GetComponent<MsgThief>();
        msgCtrl.Init(info, isAttack);
        return msgCtrl;
    }
    /// <summary>
    /// 消息框初始化
    /// </summary>
    public void Init (ThiefAttackInfo info, bool isAttack)
    {
        _info = info;
        _isAttack = isAttack;
        // The mode picks both the title key and the prefix of the tip key, and the thief type
        // number is appended to the prefix. For example, type 2 in raided mode gives
        // "thief_be_attacked_msg_tip_2".
        string titleKey = _isAttack ? "thief_attack_msg_title" : "thief_be_attacked_msg_title";
        string tipKySuffix = _isAttack ? "thief_attack_msg_tip_" : "thief_be_attacked_msg_tip_";
        title.text = string.Format(LanguageManager.GetInstance().GetText(titleKey), _info.name );
        middleText.realStr = string.Format(LanguageManager.GetInstance().GetText(tipKySuffix+(int)_info.type),
            "#money@0.6#"+_info.money);

        // An int plus a string concatenates here, so the left sprite name repeats the type number
        // twice: type 3 gives "33", while the right sprite gets "3".
        sprL.spriteName = ((int)_info.type)+((int)_info.type).ToString();
        sprR.spriteName = ((int)_info.type).ToString();

        if (!_isAttack)
        {
            iKnowBtn.SetActive(false);
            BeAttackedObj.SetActive(true);
            cancelLabel.text = LanguageManager.GetInstance().GetText("thief_attack_msg_cancel");
            revengeLabel.text = LanguageManager.GetInstance().GetText("thief_attack_msg_revenge");

            UIEventListener.Get(cancelBtn).onClick = _Cancel;
            UIEventListener.Get(revengeBtn).onClick = _Revenge;
        }
        else
        {
            iKnowBtn.SetActive(true);
            BeAttackedObj.SetActive(false);
            iKnowBtnLab.text = LanguageManager.GetInstance().GetText("thief_attack_result_know_lab");
            UIEventListener.Get(iKnowBtn).onClick = _IKnow;
        }

        // Only the raided mode creates an alarm, which is why OnDestroy checks _alarm before
        // stopping it.
        if (!_isAttack)
        {
            _alarm = AlarmPanelController.Create();
        }
    }
    /// <summary>
    /// 消息框结束
    /// </summary>
    void End()
    {
        // Cancel always shows the tip, acknowledge never does, and revenge shows it only when the
        // thief cooldown flag is set.
        if (isTip)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("thief_forgive_tip"), _info.name));
        }
        GetComponent<UIComponent>().End();
    }
    /// <summary>
    /// 知道按钮回调
    /// </summary>
    void _IKnow(GameObject go)
    {
        isTip = false;
        End();
    }
    /// <summary>
    /// 取消按钮回调
    /// </summary>
    void _Cancel(GameObject noUse)
    {
        End();
    }
    /// <summary>
    /// 反击按钮回调
    /// </summary>
    void _Revenge(GameObject noUse)
    {
        TrickyManager.GetInstance().CreateSendThiefPanel(_info.gpId);
        // The cooldown flag is read after the send panel is requested, so its value at that moment
        // decides the tip.
        isTip = TrickyManager.GetInstance().isThiefCDing;
        End();
    }
    /// <summary>
    /// 销毁时停止报警
    /// </summary>
    void OnDestroy()
    {
        // Unity's bool conversion of a component is false for both null and destroyed objects.
        if (_alarm)
        {
            _alarm.StopAlarm();
        }        
    }
}
