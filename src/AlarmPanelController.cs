/*
 * Create reuses one live alarm panel whose sprite pulses in alpha. Every call first broadcasts
 * "show_point_out" with 6, then returns the live instance or loads the prefab under the UI anchor;
 * StopAlarm destroys it and clears instance so the next Create builds a new one.
 */
using UnityEngine;

public class AlarmPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/Panel_Alarm";

    public static AlarmPanelController instance{get;private set;}

    public UISprite alarmSpr;

    private float timeCounter;

    public float alphaSpeed=2;

    public static AlarmPanelController Create()
    {
        EventNotificationCenter.GetInstance().Broadcast("show_point_out",6);

        if (instance) return instance;
        
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);
        NGUIUtility.SetParent (go, UIManager.GetInstance().GetUIAnchor());

        instance = go.GetComponent<AlarmPanelController>();
        return instance;
    }

    public void Update()
    {
        // With alphaSpeed 2, alpha climbs from 0 to 1 in 0.5 s and falls back to 0 by 1 s, then
        // repeats.
        alarmSpr.alpha=Mathf.PingPong(timeCounter*alphaSpeed,1);

        timeCounter+=Time.deltaTime;
    }


    public void StopAlarm()
    {
        Destroy(gameObject);
        instance = null;
    }
}
