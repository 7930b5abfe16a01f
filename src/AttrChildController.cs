using UnityEngine;

/// <summary>
/// One attribute line of the equipment panel. A line the item has shows its attribute and value
/// and can be selected for a reroll (isAction plays the reroll effect on it); a line beyond them is
/// locked and its button unlocks it on the server (NetProtocol.ON_EQUIP_UNLOCK).
/// </summary>
public class AttrChildController : MonoBehaviour
{
    public UILabel mAttrLab;
    public GameObject mSelect;
    public GameObject mUnLockBtn;
    //重置特效
    public GameObject mEffect;

    private int mIndex;
    private EquipInfo mEquipInfo;
    private string mWorkerUId;
    private EquipPanelController mParent;

    public void Refresh(int index, EquipInfo info, string workerUId, EquipPanelController parent, bool isAction = false)
    {
        mIndex = index;
        mEquipInfo = info;
        mWorkerUId = workerUId;
        mParent = parent;
        bool hasAttr = index < info.attrInfos.Count;
        mUnLockBtn.SetActive(!hasAttr);
        mSelect.SetActive(hasAttr && parent.mSelectIndex == index);
        mEffect.SetActive(isAction);
        if (hasAttr)
        {
            AttInfo att = info.attrInfos[index];
            mAttrLab.text = LanguageManager.GetInstance().GetText("attr_type_" + (int)att.attType) + " +" + att.attValue
                + (att.attType == AttType.enum_efficiency ? "%" : string.Empty);
            UIEventListener.Get(gameObject).onClick = OnSelect;
        }
        else
        {
            mAttrLab.text = LanguageManager.GetInstance().GetText("attr_lock");
            UIEventListener.Get(mUnLockBtn).onClick = OnUnLock;
        }
    }

    private void OnSelect(GameObject go)
    {
        mParent.SetSelect(mIndex);
        for (int i = 0; i < mParent.mListAttr.Count; i++)
        {
            mParent.mListAttr[i].mSelect.SetActive(mParent.mListAttr[i] == this);
        }
    }

    /// <summary>
    /// The reply carries the worker's equipment with the new line, as a reroll does.
    /// </summary>
    private void OnUnLock(GameObject go)
    {
        SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_EQUIP_UNLOCK, delegate (JsonValue json)
        {
            KnapsackManager.GetInstance().ProcessCurrency(json, true);
            JsonValue equips = json.Get("updateWorker").Get("equipInfo");
            for (int i = 0; i < equips.GetLength(); i++)
            {
                if (string.Equals(equips.Get(i).Get("equipId").GetString(), mEquipInfo.equipId))
                {
                    mEquipInfo.addAttr(equips.Get(i).Get("attrInfo"));
                }
            }
            ClerkInfo clerkInfo = ClerkManager.GetInstance().GetClerkInfo(mWorkerUId);
            if (clerkInfo != null)
            {
                clerkInfo.InitExtraAtt();
            }
            mParent.Refresh();
        }, null);
        command.AddField("workerId", mWorkerUId);
        command.AddField("equipId", mEquipInfo.equipId);
        command.AddField("index", mIndex);
        SocketDelayManager.Instance.SendDelay(command, true);
    }
}
