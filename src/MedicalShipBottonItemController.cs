/*
 * Builds one row of a medical-ship task list from a TaskLogsInfo record. Create clones a template
 * object, parents the clone and hands it the record. _Init stores the record, fills the parts that
 * depend only on the task's configuration (icon and description), then calls Refresh for the
 * status icon and score. Task configuration comes from MedicalShipManager by the record's mTaskId,
 * and description strings come from LanguageManager under keys built from the task type. Refresh
 * can be called again later to redraw status and score from the same record object.
 */
using UnityEngine;

/// <summary>
/// 医疗任务按钮Contoller
/// </summary>
public class MedicalShipBottonItemController : MonoBehaviour
{
    public UISprite mIcon;

    public UISprite mPatientIcon;

    public UILabel mIntroducelab;

    public UILabel mTipNumlab;

    public UISprite mStateIcon;

    /// <summary>
    /// Record shown by this row, set only by _Init and read by Refresh and _InitStaticPart, so
    /// neither may run before _Init.
    /// </summary>
    TaskLogsInfo mInfo;

    public static MedicalShipBottonItemController Create(GameObject preItem, GameObject parent,TaskLogsInfo info)
    {
        // The template is switched on only while it is cloned, so the clone starts active; it is
        // switched off again afterwards so the template itself stays hidden in the list.
        preItem.SetActive(true);
        GameObject item = (GameObject)GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(item, parent);
        MedicalShipBottonItemController controller = item.GetComponent<MedicalShipBottonItemController>();
        controller._Init(info);
        preItem.SetActive(false);
        return controller;
    }

    public void Refresh()
    {
        // A status value matching none of the four cases leaves the state icon as it was, while
        // the score label is still rewritten.
        switch (mInfo.mStatus)
        {
            case (int)E_MEDICAL_SHIP_TASK_STATUS.E_SHIP_TASK_STATUS_FAIL:
                {
                    mStateIcon.spriteName = "YSJBS-ICON-failure";
                    break;
                }
            case (int)E_MEDICAL_SHIP_TASK_STATUS.E_SHIP_TASK_STATUS_CURRENT_TASK:
                {
                    mStateIcon.spriteName = "YSJBS-ICON-current";
                    break;
                }
            case (int)E_MEDICAL_SHIP_TASK_STATUS.E_SHIP_TASK_STATUS_SUCCESS:
                {
                    mStateIcon.spriteName = "YSJBS-ICON-success";
                    break;
                }
            case (int)E_MEDICAL_SHIP_TASK_STATUS.E_SHIP_TASK_STATUS_ABORT:
                {
                    mStateIcon.spriteName = "YSJBS-ICON-delete";
                    break;
                }
        }

        mTipNumlab.text = mInfo.mScore.ToString();
    }

    public void _Init(TaskLogsInfo info)
    {
        // The record is stored first because both following steps read mInfo; a null info would
        // fail on the first field access.
        mInfo = info;
        _InitStaticPart();
        Refresh();
    }

    void _InitStaticPart()
    {
        mTipNumlab.text = mInfo.mScore.ToString();

        // 治疗单独添加头像
        if (MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mType == (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_TREAT ||
            MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mType == (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_CALM)
        {
            // Treat and calm tasks show a patient portrait named by the config's mSubType as text,
            // in place of the generic task icon.
            mIcon.gameObject.SetActive(false);
            mPatientIcon.gameObject.SetActive(true);
            mPatientIcon.spriteName = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mSubType.ToString();
            // The sprite is first set to its native pixel size, then every axis of the transform
            // scale is multiplied by 0.6, e.g. a scale of 1 becomes 0.6.
            mPatientIcon.MakePixelPerfect();
            mPatientIcon.GetComponent<Transform>().localScale = new Vector3(mPatientIcon.GetComponent<Transform>().localScale.x * 0.6f, 
                mPatientIcon.GetComponent<Transform>().localScale.y * 0.6f, mPatientIcon.GetComponent<Transform>().localScale.z * 0.6f);
        }
        else
        {
            mIcon.gameObject.SetActive(true);
            mPatientIcon.gameObject.SetActive(false);
            // Other task types use the sprite name that the manager returns for the task id.
            mIcon.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(mInfo.mTaskId);
        }

        //Text set
        int taskType = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mType;
        // Each case reads a localized format string whose key is "medical_ship_task_item_lab_"
        // followed by the numeric type; a type not listed leaves the label text unchanged.
        switch (taskType)
        {
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_TREAT:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_CALM:
                {
                    // {0} is the required count mNum and {1} is the name of the patient config
                    // looked up by mSubType cast to QuavaNixObjType, with 1 as the second
                    // argument.
                    mIntroducelab.text = string.Format(GetText("medical_ship_task_item_lab_" + taskType), MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mNum, 
                        PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mSubType, 1).name);
                    break;
                }
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_RANDOM:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_DIAGNOSOT:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_QUICK_TOOK:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_PERFECT_DIAGNOSOT:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_RESEARCH:
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_TIME_CUT_DOWN:
                {
                    mIntroducelab.text = string.Format(GetText("medical_ship_task_item_lab_" + taskType), MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mNum);
                    break;
                }
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_MAKE_ADDITIVE:
                {
                    // The key gains an extra "_" and the mSubType suffix, so each subtype has its
                    // own string; only mNum fills it.
                    mIntroducelab.text = string.Format(GetText("medical_ship_task_item_lab_" + taskType + "_" + MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mSubType), 
                        MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mNum);
                    break;
                }
            case (int)E_MEDICAL_TASK_TYPE.E_MEDICAL_TASK_TYPE_SPEED_MAKE:
                {
                    // Here {0} is mSubType and {1} is mNum, the reverse of the other cases, so the
                    // localized strings for this type must follow that order.
                    mIntroducelab.text = string.Format(GetText("medical_ship_task_item_lab_" + taskType), MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mSubType,
                        MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mNum);
                    break;
                }
        }
    }

    /// <summary>
    /// 获取多语言文本
    /// </summary>
    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
