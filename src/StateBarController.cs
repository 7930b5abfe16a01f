/*
 * Holds two NGUI views. RepairItem is one row of the repair confirmation: it shows a count and an
 * icon for tree or warm buildings and switches to a repair animation when played, and
 * StateRepairController fills and plays these rows. StateBarController is a single-instance
 * hospital state bar that shows the patient count and the green and warm fill levels and state
 * names, refreshes on three events, and flickers three warm flags. Its instance field is set in
 * Awake, which lets Create refuse a second bar, and cleared in OnDestroy together with the event
 * listeners.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RepairItem : MonoBehaviour {

    public UILabel Num;
    public UISprite Icon;

    private int type;
    private int value;

    public UISpriteAnimation animation;
    public GameObject repaireIcon;

    /// <summary>
    /// type is stored for Play. A build type other than tree or warm leaves the icon sprite as it
    /// was, but the count is still shown and MakePixelPerfect still runs.
    /// </summary>
    public void Refresh(int buildType , int num)
    {
        Num.text = num.ToString();
        type = buildType;
        if (buildType == (int)BuildType.TreeBuild)
        {
            Icon.spriteName = "repairGreen";
        }
        else if(buildType == (int)BuildType.WarmBuild)
        {
            Icon.spriteName = "repairWarm";
        }
        Icon.MakePixelPerfect();
    }

    /// <summary>
    /// Hides the static icon, shows the animated one and chooses the frame prefix from the type
    /// saved by Refresh; any other type leaves the prefix unchanged.
    /// </summary>
    public void Play()
    {
        Icon.gameObject.SetActive(false);
        repaireIcon.SetActive(true);
        if (type == (int)BuildType.TreeBuild)
        {
            animation.namePrefix = "WH-repairGreen";
        }
        else if (type == (int)BuildType.WarmBuild)
        {
            animation.namePrefix = "WH-repairWarm";
        }
    }

}
public class StateBarController : MonoBehaviour {
    private const string PREFAB_PATH = "GuiPrefab/Panel_StateBar";

    public static StateBarController instance = null;

    public UILabel titleLab;

    //患者
    public GameObject patientItem;
    //绿化值
    public GameObject  greenItem;
    //温暖值
    public GameObject warmItem;


    //text标签
    public UILabel patienTipsLab;
    public UILabel greenTipsLab;
    public UILabel warmTipsLab;

    //描述
    public UILabel patientDescLab;
    public UILabel greenDescLab;
    public UILabel warmDescLab;

    //数量
    public UILabel patientCount;
    public UISprite greenSpr;
    public UISprite warmSpr;

    //状态
    public UILabel greenState;
    public UILabel warmState;

    public GameObject warmFlag1;
    public GameObject warmFlag2;
    public GameObject warmFlag3;

    private bool isShow;

    public static StateBarController Create()
    {
        // While a bar already exists, Create returns null and builds nothing.
        if (instance != null)
        {
            return null;
        }

        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());

        StateBarController script = obj.GetComponent<StateBarController>();
        script.Init();

        return script;
    }

    /// <summary>
    /// Awake runs during Instantiate, before Create calls Init, so instance is already set when
    /// Init runs.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    private void Init()
    {
        isShow = true;
        // All three events go to Refresh and the int payload is ignored, so any change redraws the
        // whole bar.
        EventNotificationCenter.GetInstance().AddListener<int>("greenval_change", Refresh);
        EventNotificationCenter.GetInstance().AddListener<int>("warmval_change", Refresh);
        EventNotificationCenter.GetInstance().AddListener("patient_count_change", Refresh);
        titleLab.text = LanguageManager.GetInstance().GetText("hospital_state_title");
        patienTipsLab.text = LanguageManager.GetInstance().GetText("patient_state_tip");
        greenTipsLab.text = LanguageManager.GetInstance().GetText("green_state_tip");
        warmTipsLab.text = LanguageManager.GetInstance().GetText("warm_state_tip");
        patientDescLab.text = LanguageManager.GetInstance().GetText("patient_state_desc");
        greenDescLab.text = LanguageManager.GetInstance().GetText("green_state_desc");
        warmDescLab.text = LanguageManager.GetInstance().GetText("warm_state_desc");
        
        Anim();
        // Draws the current values once, because the bar should not stay empty until the first
        // event.
        Refresh(0);
        StartCoroutine(WarmFlagAnim(warmFlag1));
        StartCoroutine(WarmFlagAnim(warmFlag2));
        StartCoroutine(WarmFlagAnim(warmFlag3));


    }

    private void Anim()
    {
        // Each item wobbles 5 degrees around z for 1.2s, with vibrato 5 and full elasticity.
        patientItem.transform.DOPunchRotation(new Vector3(0, 0, 5), 1.2f, 5, 1);
        greenItem.transform.DOPunchRotation(new Vector3(0, 0, 5), 1.2f, 5, 1);
        warmItem.transform.DOPunchRotation(new Vector3(0, 0, 5), 1.2f, 5, 1);
    }

    public void Refresh()
    {
        Refresh(0);
    }

    public void Refresh(int type)
    {
        int countPatient = PatientManager.GetInstance().GetAllPatientCount();
        patientCount.text = countPatient.ToString();

        // StateManager gives a state type for each building kind, and each type is then turned
        // into a fill amount, a name and a color.
        int greenType = StateManager.GetInstance().GetStateByType(BuildType.TreeBuild);
        int warmType = StateManager.GetInstance().GetStateByType(BuildType.WarmBuild);

        greenSpr.fillAmount = StateManager.GetInstance().GetStateVal(greenType);
        warmSpr.fillAmount = StateManager.GetInstance().GetStateVal(warmType);
        greenState.text = GlobalFormat.GetStateName(greenType);
        greenState.color = StateManager.GetInstance().GetStateColor(greenType);
        warmState.text = GlobalFormat.GetStateName(warmType);
        warmState.color = StateManager.GetInstance().GetStateColor(warmType);
    }

    /// <summary>
    /// Loops forever and ends only when the bar is destroyed, because Unity stops a component's
    /// coroutines at that point.
    /// </summary>
    private IEnumerator WarmFlagAnim(GameObject go)
    {
        while (true)
        {
            yield return 1;
            // 设置随机等待时间
            float timeSpace = Random.Range(0.2f, 2.0f);
            // Two quick blinks: off for 0.08s, on for 0.09s, off for 0.05s, on for 0.1s, about
            // 0.32s in all.
            go.SetActive(false);
            yield return new WaitForSeconds(0.08f);
            go.SetActive(true);
            yield return new WaitForSeconds(0.09f);

            go.SetActive(false);
            yield return new WaitForSeconds(0.05f);
            go.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            // ra runs from 0 to 99, so the values 0 to 4 give a 5 in 100 chance of a 2s dark
            // spell.
            int ra = Random.Range(0, 100);
            if (ra < 5)
            {
                go.SetActive(false);
                yield return new WaitForSeconds(2.0f);
                go.SetActive(true);
            }
            // The pause drawn at the start of the cycle lasts 0.2 to 2s; each flag draws its own,
            // so the three flags drift apart over time.
            yield return new WaitForSeconds(timeSpace);
        }
    }



    /// <summary>
    /// Removes the same three listeners so events stop reaching a destroyed bar, and clears
    /// instance so Create can build a new one.
    /// </summary>
    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<int>("greenval_change", Refresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("warmval_change", Refresh);
        EventNotificationCenter.GetInstance().RemoveListener("patient_count_change", Refresh);

        instance = null;
    }

	

}
