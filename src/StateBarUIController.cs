/*
 * Drives a uGUI state bar that shows the patient count and the green and warm fill levels. It also
 * broadcasts high or low afforestation and temperature messages when a state reaches its best or
 * bad value. It registers for the same three events as StateBarController in Awake and refreshes
 * at once. isInit stays false through that first refresh, so messages go out only on later
 * changes, and never while visiting a friend.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StateBarUIController : MonoBehaviour
{
    public static StateBarUIController instance;

    public Text patientCount;
    public Image greenImg;
    public Image warmImg;



    private int oldGreenType;
    private int oldWarmType;

    private bool isInit;

    /// <summary>
    /// The listeners are added and the first refresh runs as soon as the component wakes, with no
    /// separate Create step.
    /// </summary>
    private void Awake()
    {
        instance = this;
        Init();
    }

    private void Init()
    {
        EventNotificationCenter.GetInstance().AddListener<int>("greenval_change", Refresh);
        EventNotificationCenter.GetInstance().AddListener<int>("warmval_change", Refresh);
        EventNotificationCenter.GetInstance().AddListener("patient_count_change", Refresh);
        // This first call runs while isInit is false, so it only sets the count and the fills.
        Refresh(0);
    }

    public void Refresh()
    {
        Refresh(0);
    }

    public void Refresh(int type)
    {
        int countPatient = PatientManager.GetInstance().GetAllPatientCount();
        patientCount.text = countPatient.ToString();

        int greenType = StateManager.GetInstance().GetStateByType(BuildType.TreeBuild);
        int warmType = StateManager.GetInstance().GetStateByType(BuildType.WarmBuild);

        

        if (!QuavaNix.FriendManager.instance.IsVisiting() && isInit)
        {
            // Type 0, which comes from the start-up call and from the patient count event, checks
            // both buildings; a value equal to TreeBuild checks only green, and WarmBuild only
            // warm.
            if (type == 0 || type == (int)BuildType.TreeBuild)
            {
                // Greate broadcasts the high message at any player level; bad broadcasts the low
                // message only from player level 2.
                if (greenType == (int)StateType.Greate)
                {
                    EventNotificationCenter.GetInstance().Broadcast(MsgType.HighAfforestation.ToString());
                }
                else if (greenType == (int)StateType.bad && PlayerInfo.GetInstance().GetLevel() >= 2)
                {
                    EventNotificationCenter.GetInstance().Broadcast(MsgType.LowAfforestation.ToString());
                }
            }
        }
        if (!QuavaNix.FriendManager.instance.IsVisiting() && isInit)
        {
            if (type == 0 || type == (int)BuildType.WarmBuild)
            {
                if (warmType == (int)StateType.Greate)
                {
                    EventNotificationCenter.GetInstance().Broadcast(MsgType.HighTemperature.ToString());
                }
                else if (warmType == (int)StateType.bad && PlayerInfo.GetInstance().GetLevel() >= 2)
                {
                    EventNotificationCenter.GetInstance().Broadcast(MsgType.LowTemperature.ToString());
                }
            }
        }

        oldGreenType = greenType;
        oldWarmType = warmType; ;

        // The fills are set on every call, visiting or not.
        greenImg.fillAmount = StateManager.GetInstance().GetStateVal(greenType);
        warmImg.fillAmount = StateManager.GetInstance().GetStateVal(warmType);

        // Set last, so broadcasts are skipped only on the very first call.
        isInit = true;
    }

    /// <summary>
    /// Removes the listeners added in Init and clears instance.
    /// </summary>
    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("patient_count_change", Refresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("greenval_change", Refresh);
        EventNotificationCenter.GetInstance().RemoveListener<int>("warmval_change", Refresh);

        instance = null;
    }
}
