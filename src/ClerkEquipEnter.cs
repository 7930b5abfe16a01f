using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One equipment slot on the clerk panel. A filled slot shows its item and opens the equipment
/// panel; an empty slot shows a red point when the bag holds an item this clerk can wear there, and
/// a click wears the best such item (NetProtocol.ON_EQUIP_WEAR).
/// </summary>
public class ClerkEquipEnter : MonoBehaviour
{
    public UISprite mIcon;
    public UISprite mQualityBg;
    public GameObject mRedPoint;

    private WearPos mPos;
    private ClerkInfo mClerkInfo;
    private EquipInfo mEquipInfo;

    public void Refresh(WearPos pos, ClerkInfo clerkInfo)
    {
        mPos = pos;
        mClerkInfo = clerkInfo;
        mEquipInfo = clerkInfo == null ? null : clerkInfo.GetEquipOfWearPos(pos);
        UIEventListener.Get(gameObject).onClick = OnClick;
        mIcon.gameObject.SetActive(mEquipInfo != null);
        mQualityBg.gameObject.SetActive(mEquipInfo != null);
        mRedPoint.SetActive(mEquipInfo == null && GetBestEquip() != null);
        if (mEquipInfo != null)
        {
            EquipConfig config = EquipManager.GetEquipConfig(mEquipInfo.configId);
            mIcon.spriteName = GlobalFormat.GetKnapSprName(config.Id);
            mQualityBg.spriteName = HelpFunc.GetEquipQualityBg(config.Quiality);
        }
    }

    /// <summary>
    /// The bag item of the highest quality that this clerk can wear in this slot, or null.
    /// </summary>
    private EquipInfo GetBestEquip()
    {
        if (mClerkInfo == null)
        {
            return null;
        }
        EquipInfo best = null;
        List<EquipInfo> list = EquipManager.GetEquipInfosByWearPosAndWorkerType(mPos, mClerkInfo.config.type);
        for (int i = 0; i < list.Count; i++)
        {
            if (best == null || EquipManager.GetEquipConfig(list[i].configId).Quiality > EquipManager.GetEquipConfig(best.configId).Quiality)
            {
                best = list[i];
            }
        }
        return best;
    }

    private void OnClick(GameObject go)
    {
        if (mClerkInfo == null)
        {
            return;
        }
        if (mEquipInfo != null)
        {
            EquipPanelController.Create(mEquipInfo, mClerkInfo.uId, GetComponentInParent<ClerkInfoController>());
            return;
        }
        EquipInfo equip = GetBestEquip();
        if (equip == null)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("no_equip_can_wear"));
            return;
        }
        SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_EQUIP_WEAR, delegate (JsonValue json)
        {
            // The bag drops the worn item through the reply's removeEquip.
            KnapsackManager.GetInstance().ProcessCurrency(json, false);
            mClerkInfo.addEquip(mPos, equip);
            mClerkInfo.energy = json.Get("updateWorker").Get("energy").GetInt();
            mClerkInfo.mood.current = json.Get("updateWorker").Get("mood").GetInt();
            ClerkInfoController root = GetComponentInParent<ClerkInfoController>();
            if (root != null)
            {
                root.RefreshClerkInfo(mClerkInfo);
                root.RefreshItemRedPoint();
            }
        }, null);
        command.AddField("workerId", mClerkInfo.uId);
        command.AddField("equipId", equip.equipId);
        SocketDelayManager.Instance.SendDelay(command, true);
    }
}
