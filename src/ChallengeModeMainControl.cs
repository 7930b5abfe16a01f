/*
 * Challenge menu screen. Create checks four entry conditions, builds the prefab, registers it with
 * ChallengeManager and runs Init, which draws one icon per daily free attempt and one map page per
 * seven levels. AddBackground can add a temporary extra background to the map.
 * ReturnToBeforeAddBackground scrolls back from it and removes it, and DestroyAddBackground
 * removes it at once. Pressing an attempt icon shows a tip only while it is held.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeModeMainControl : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/ChallengeMode/Panel_ChallengeModeMain";

    public UIGrid remainingGrid;
    public GameObject remainingIconPre;
    public UIGrid mapGrid;
    public GameObject mapPre;
    public GameObject close;

    public GameObject remainingTips;
    public UILabel remainingTipsLabel;

    public SpringPanel springPanel;

    private GameObject addGo;

    private int curLevelId = 1;

    private List<GameObject> timesGo = new List<GameObject>();
    private Dictionary<int, ChallengeLevelItemControl> levelCtrDic = new Dictionary<int, ChallengeLevelItemControl>();

    public static ChallengeModeMainControl Create()
    {
        // Each refusal shows a tip and returns null: player level below the building's open level,
        // a challenge already running, an active emergency patient, or a medical ship task of type
        // 1 in progress.
        BuildingFuncTipController.instance.HideTip(FixBuildingType.Challenge);
        int levelConfig = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Challenge).openLevel_;

        if (PlayerInfo.GetInstance().GetLevel() < levelConfig)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"), levelConfig, GlobalFormat.GetBuildingName(-14, false)));
            return null;
        }
        if (ChallengeManager.GetInstance().isChallenging)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_challenge"));
            return null;
        }
		if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0)
		{
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_emergency_task"));
			return null;
		}
		if (MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNow() != null &&
			MedicalShipManager.GetInstance().GetMedicakShipConfigNowById().mType == 1)
		{
			WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_medical_patient_task"));
			return null;
		}
        GameObject go = Instantiate(Resources.Load(GUI_PATH) as GameObject);
        ChallengeModeMainControl control = go.GetComponent<ChallengeModeMainControl>();
        // Registered on ChallengeManager so that level items can reach AddBackground through
        // mainUICtr.
        ChallengeManager.GetInstance().mainUICtr = control;
        control.Init();

        return control;
    }

    private void Init()
    {
        InitTimes();
        InitLevelItems();

        UIEventListener.Get(close).onClick = OnClose;
    }

    private void InitTimes()
    {
        remainingTips.SetActive(false);
        remainingTipsLabel.text = string.Format(LanguageManager.GetInstance().GetText("challenge_free_times_tip"), GlobalConfig.GetInstance().dailyChallangeFreeCount);

        int totalTimes = GlobalConfig.GetInstance().dailyChallangeFreeCount;
        int curTimes = ChallengeManager.GetInstance().GetCurFreeTimes();
        for (int i = 0; i < totalTimes; ++i)
        {
            GameObject go = NGUITools.AddChild(remainingGrid.gameObject, remainingIconPre);
            timesGo.Add(go);
            go.SetActive(true);
            // Icons are lit for the first curTimes indices, e.g. 3 daily with 1 left lights icon 0
            // and dims 1 and 2.
            go.GetComponentInChildren<UISprite>().enabled = (i < curTimes);

            UIEventListener.Get(go).onPress = OnTimes;
        }
    }

    private void InitLevelItems()
    {
        int count = ChallengeManager.GetInstance().GetChallengeConfig().Count;
        int startId = 1;
        int endId = 0;
        // Splits ids 1 to count into groups of seven, e.g. count 15 gives pages 1-7, 8-14 and
        // 15-15. With zero configs no page is created.
        while (endId < count)
        {
            GameObject go = NGUITools.AddChild(mapGrid.gameObject, mapPre);
            endId = startId + 6;
            if (endId > count)
            {
                endId = count;
            }
            go.GetComponent<ChallengeMapControl>().Init(startId, endId);
            startId = endId + 1;
        }
    }

    public void AddBackground()
    {
        // Any earlier extra background is destroyed first, so at most one exists; repositionNow
        // lays out the grid again.
        if (addGo != null)
        {
            DestroyImmediate(addGo);
        }
        addGo = NGUITools.AddChild(mapGrid.gameObject, mapPre);
        mapGrid.repositionNow = true;
    }

    public void ReturnToBeforeAddBackground()
    {
        if (addGo != null)
        {
            // Scrolling is disabled while the spring returns to the end of the real maps, at minus
            // 640 per map.
            springPanel.gameObject.GetComponent<UIScrollView>().enabled = false;
            springPanel.target = new Vector3(-640 * ChallengeManager.GetInstance().GetMapCount(), 0);
            springPanel.onFinished = () =>
            {
                // If an info panel is open when the spring stops, the background and the disabled
                // scrolling remain, and onFinished stays set for a later finish.
                if (!ChallengeManager.GetInstance().isInfoPanelExist)
                {
                    DestroyImmediate(addGo);
                    springPanel.gameObject.GetComponent<UIScrollView>().enabled = true;
                    springPanel.onFinished = null;
                }
            };
            springPanel.enabled = true;
        }
    }

    public void DestroyAddBackground()
    {
        if (addGo)
        {
            DestroyImmediate(addGo);
        }
    }

    private void OnTimes(GameObject go, bool isPress)
    {
        remainingTips.SetActive(isPress);
    }

    private void OnClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }
}
