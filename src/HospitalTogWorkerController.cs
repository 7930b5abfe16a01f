/*
 * Shows the staff change tab: a localized header row plus one child row per StaffChangeInfo from
 * OverviewManager, in the order returned. Refresh activates the page each time, while Init runs
 * only once, guarded by mInit, to write the headers and build the rows. Building clears the grid,
 * adds the rows and repositions the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HospitalTogWorkerController : MonoBehaviour {
    /// <summary>
    /// 当前是否是晚上
    /// </summary>
    private bool NetEvening;
    public UILabel mName;
    public UILabel mLevel;
    public UILabel mState;
    public UILabel mTime;

    public UIGrid mParent;
    public GameObject mChild;

    private List<HospitalTogWorkerChildController> mPatientChilds;
    /// <summary>
    /// Set on the first Init, so headers and rows are built once; later Refresh calls only
    /// reactivate the page.
    /// </summary>
    private bool mInit;

    public void Refresh()
    {
        gameObject.SetActive(true);
        Init();
    }

    /// <summary>
    /// Rebuilds the rows once a second for as long as the object exists and is active.
    /// </summary>
    IEnumerator RefreshInfo()
    {
        while (gameObject && gameObject.activeSelf)
        {
            RefreshMsg();
            yield return new WaitForSeconds(1.0f);
        }
    }

    void RefreshMsg()
    {
        InitChild();
    }

    private void Init()
    {
        if (mInit)
        {
            return;
        }
        mInit = true;
        mPatientChilds = new List<HospitalTogWorkerChildController>();
        mName.text = GetText("clerk_name");
        mLevel.text = GetText("level");
        mState.text = GetText("state_change");
        mTime.text = GetText("change_time");
        InitChild();
    }

    private void InitChild()
    {
        // Clears the old rows first so repeated builds do not stack duplicate rows.
        NGUIUtility.ClearChildren(mParent.gameObject, 0);
        List<StaffChangeInfo> infos = OverviewManager.GetInstance().GetStaffChangeInfo();
        for (int i = 0; i < infos.Count; i++)
        {
            GameObject ui = NGUITools.AddChild(mParent.gameObject, mChild);
            HospitalTogWorkerChildController control = ui.GetComponent<HospitalTogWorkerChildController>();
            mPatientChilds.Add(control);
            control.Refresh(infos[i]);
        }
        mParent.Reposition();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
