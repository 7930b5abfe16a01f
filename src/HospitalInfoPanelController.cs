/*
 * Builds the hospital information window from a prefab, attaches it under the UI anchor and shows
 * one of four tab pages chosen by HospitalPanel. Create instantiates the prefab and calls Init.
 * Init writes the localized tab titles, wires the close button, hides every page controller and
 * registers one onChange handler per toggle. Turning a toggle on calls its page's Refresh, which
 * makes that page visible; turning it off deactivates the page. The requested tab is switched on
 * one frame later from a coroutine.
 */
using UnityEngine;
using System.Collections;

public class HospitalInfoPanelController : MonoBehaviour {
    /// <summary>
    /// Tabs that Create can open first; Active maps each value to its toggle.
    /// </summary>
    public enum HospitalPanel
    {
        Total,
        Patient,
        Worker,
        Hospital,
    }

    private const string PREFAB_PATH = "GuiPrefab/HospitalInfo/Panel_HospitalInfo";
    /// <summary>
    /// 当前是否是晚上
    /// </summary>
    private bool NetEvening;

    public UIToggle mTogTotal;
    public UIToggle mTogPatient;
    public UIToggle mTogWorker;
    public UIToggle mTogHospital;
    /// <summary>
    /// Each tab title is written to both labels of its pair, so every label array needs at least
    /// two assigned entries or InitLab fails with an index error.
    /// </summary>
    public UILabel[] mTotalLab = new UILabel[2];
    public UILabel[] mPatientLab = new UILabel[2];
    public UILabel[] mWorkerLab = new UILabel[2];
    public UILabel[] mHospitalLab = new UILabel[2];

    public UIPanel mTogPanel;
    public GameObject closeBt;
    public HospitalTogTotalController mTotalControl;
    public HospitalTogPatientController mPatientControl;
    public HospitalTogWorkerController mWorkerControl;
    public HospitalTogHospitalController mHospitalControl;

    /// <summary>
    /// Tab to select once InitTog runs; Create sets it before calling Init.
    /// </summary>
    private HospitalPanel _initType;

    public static HospitalInfoPanelController Create(HospitalPanel type = HospitalPanel.Total)
    {
        GameObject guiObject = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(guiObject, UIManager.GetInstance().GetUIAnchor());
        HospitalInfoPanelController panelController = guiObject.GetComponent<HospitalInfoPanelController>();
        // Must be assigned before Init, because the coroutine Init starts reads it.
        panelController._initType = type;
        panelController.Init();
        return panelController;

    }

    private void Init()
    {
        InitLab();
        InitTogEvent();
        StartCoroutine(InitTog());
    }

    private void InitLab()
    {
        mTotalLab[0].text = mTotalLab[1].text = LanguageManager.GetInstance().GetText("hospital_info_title_total");
        mPatientLab[0].text = mPatientLab[1].text = LanguageManager.GetInstance().GetText("hospital_info_title_patient");
        mWorkerLab[0].text = mWorkerLab[1].text = LanguageManager.GetInstance().GetText("hospital_info_title_worker");
        mHospitalLab[0].text = mHospitalLab[1].text = LanguageManager.GetInstance().GetText("hospital_info_title_hospital");
        UIEventListener.Get(closeBt).onClick = OnClose;
    }

    private void OnClose(GameObject go)
    {
        // Closing goes through the UIComponent on the panel root.
        GetComponent<UIComponent>().End();
    }

    private void InitTogEvent()
    {
        // All pages start hidden; a page becomes visible only when its toggle turns on and its
        // Refresh activates it.
        mTotalControl.gameObject.SetActive(false);
        mPatientControl.gameObject.SetActive(false);
        mWorkerControl.gameObject.SetActive(false);
        mHospitalControl.gameObject.SetActive(false);

        // Turning off deactivates the page directly, while turning on goes through Refresh, which
        // activates the page and loads its content.
        EventDelegate.Add(mTogTotal.onChange, () => {
            if (mTogTotal.value)
            {
                mTotalControl.Refresh();
            }
            else
            {
                mTotalControl.gameObject.SetActive(false);
            }
        });
        EventDelegate.Add(mTogPatient.onChange, () => {
            if (mTogPatient.value)
            {
                mPatientControl.Refresh();
            }
            else
            {
                mPatientControl.gameObject.SetActive(false);
            }
        });
        EventDelegate.Add(mTogWorker.onChange, () =>
        {
            if (mTogWorker.value)
            {
                mWorkerControl.Refresh();
            }
            else
            {
                mWorkerControl.gameObject.SetActive(false);
            }
        });
        EventDelegate.Add(mTogHospital.onChange, () =>
        {
            if (mTogHospital.value)
            {
                mHospitalControl.Refresh();
            }
            else
            {
                mHospitalControl.gameObject.SetActive(false);
            }
        });
    }

    private IEnumerator InitTog()
    {
        // Yielding a non-null value waits one frame, so the first tab is switched on only after
        // Init and Create have returned.
        yield return 1;
        Active(_initType);
    }

    /// <summary>
    /// Setting a UIToggle's value fires its onChange, so this runs the matching handler from
    /// InitTogEvent and refreshes that page; the method only ever turns a toggle on.
    /// </summary>
    private void Active(HospitalPanel panel)
    {
        switch (panel)
        {
            case HospitalPanel.Total:mTogTotal.value = true;break;
            case HospitalPanel.Patient:mTogPatient.value = true;break;
            case HospitalPanel.Worker:mTogWorker.value = true;break;
            case HospitalPanel.Hospital:mTogHospital.value = true;break;
        }
    }
}
