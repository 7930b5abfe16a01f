/*
 * Shows one-time tips over fourteen fixed buildings once the player's level reaches each
 * building's tip level, and pans the view to newly shown ones. Init rebuilds the tip table with
 * hard-coded local positions, runs Refresh once without focusing, then subscribes Refresh to
 * "upgrade_level" so later level-ups spawn newly reached tips. Refresh focuses on up to two fresh
 * tips, going through the patient info panel's close delegate when that panel is open. OnDestroy
 * drops the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using QuavaNix;

public class BuildingFuncTipController : MonoBehaviour {

    public static BuildingFuncTipController instance {
        get;
        private set;
    }

    /// <summary>
    /// True from Awake until the end of Init, so the Refresh called inside Init spawns tips without
    /// moving the view; every later Refresh may focus.
    /// </summary>
    private bool isInit = false;
    private Dictionary<FixBuildingType, BuildingFuncTip> tipDic = new Dictionary<FixBuildingType, BuildingFuncTip> (new FastEnumIntEqualityComparer<FixBuildingType> ());
    private void Awake () {
        instance = this;
        isInit = true;
    }

    public void Init (bool isFirstLogin) {
        // isNewPlayer means first login below newBuildingFuncTipMaxLevel; new players see every
        // tip whose level they have already reached, while others get only tips for levels reached
        // from now on.
        bool isNewPlayer = isFirstLogin && PlayerInfo.GetInstance ().GetLevel () < GlobalConfig.GetInstance ().newBuildingFuncTipMaxLevel;
        tipDic.Clear ();
        tipDic.Add (FixBuildingType.EXPCenter, new BuildingFuncTip (FixBuildingType.EXPCenter, new Vector3 (324f, -530f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.MoneyBox, new BuildingFuncTip (FixBuildingType.MoneyBox, new Vector3 (445f, -589f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Challenge, new BuildingFuncTip (FixBuildingType.Challenge, new Vector3 (1517.2f, 515.2f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.WeekMonth, new BuildingFuncTip (FixBuildingType.WeekMonth, new Vector3 (1560f, -699f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Science, new BuildingFuncTip (FixBuildingType.Science, new Vector3 (635f, -638f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.RecruitingRoom, new BuildingFuncTip (FixBuildingType.RecruitingRoom, new Vector3 (1134f, 426f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Lottery, new BuildingFuncTip (FixBuildingType.Lottery, new Vector3 (2295f, -325f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.DayLine, new BuildingFuncTip (FixBuildingType.DayLine, new Vector3 (695f, -276f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Gate, new BuildingFuncTip (FixBuildingType.Gate, new Vector3 (593f, -173f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Ambulance, new BuildingFuncTip (FixBuildingType.Ambulance, new Vector3 (363.1f, -233.7f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Society, new BuildingFuncTip (FixBuildingType.Society, new Vector3 (1876f, -518f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.MedicalMatch, new BuildingFuncTip (FixBuildingType.MedicalMatch, new Vector3 (2136f, -359f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Tricky, new BuildingFuncTip (FixBuildingType.Tricky, new Vector3 (2179f, -112f, 0f), isNewPlayer));
        tipDic.Add (FixBuildingType.Cattle, new BuildingFuncTip (FixBuildingType.Cattle, new Vector3 (1159f, -568.2f, 0f), isNewPlayer));
        Refresh ();
        isInit = false;
        EventNotificationCenter.GetInstance ().AddListener ("upgrade_level", Refresh);
    }

    private void Refresh () {
        List<Vector3> posList = new List<Vector3> ();
        foreach (KeyValuePair<FixBuildingType, BuildingFuncTip> kv in tipDic) {
            if (kv.Value.InitTip (this.gameObject)) {
                posList.Add (kv.Value.tipPos_);
            }
        }
        if (!isInit && posList.Count > 0) {
            Vector3 sum = Vector3.zero;
            // Only the first one or two collected positions are averaged. Example: tips at
            // (324,-530,0) and (445,-589,0) give (384.5,-559.5,0) before the parent offset is
            // added.
            int times = posList.Count >= 2 ? 2 : 1;
            for (int i = 0; i < times; i++) {
                sum += posList[i];
            }
            sum /= (float) times;
            // Tip positions are local to this object, so the parent's local position is added as
            // an offset before the point goes to FocusObj.
            sum += transform.parent.localPosition;
            if (PatientInfoPanelController.instance != null) {
                PatientInfoPanelController.instance.closeDel = () => {
                    QuavaNixObjManager.instance.FocusObj (sum);
                };
                PatientInfoPanelController.instance.OnClose ();
            } else {
                QuavaNixObjManager.instance.FocusObj (sum);
            }
        }
    }

    private void OnDestroy () {
        EventNotificationCenter.GetInstance ().RemoveListener ("upgrade_level", Refresh);
    }

    private string GetText (string key) {
        return LanguageManager.GetInstance ().GetText (key);
    }

    public void HideTip (FixBuildingType type) {
        if (tipDic.ContainsKey (type)) {
            tipDic[type].HideTip ();
        }
    }

    private class BuildingFuncTip {
        public const string TIP_PATH = "QuavaNixObj/BuildingFuncTip";
        private FixBuildingType type_;
        public Vector3 tipPos_ { get; private set; }
        private int tipLevel_;
        private GameObject go;
        private bool hasTip_;
        public BuildingFuncTip (FixBuildingType type, Vector3 tipPos, bool isFirstLogin) {
            type_ = type;
            tipPos_ = tipPos;
            tipLevel_ = BuildingManager.GetInstance ().GetFixBuilding (type).tipLevel_;
            // The conditional binds looser than ||, so hasTip_ is true (treated as already seen,
            // never spawned) only when isFirstLogin is false and the level already meets
            // tipLevel_; otherwise the tip waits for InitTip.
            hasTip_ = isFirstLogin || PlayerInfo.GetInstance ().GetLevel () < tipLevel_ ? false : true;
        }

        /// <summary>
        /// Returns true only on the call that actually spawns the tip; setting hasTip_ makes every
        /// later call return false, so each tip is created at most once.
        /// </summary>
        public bool InitTip (GameObject parent) {
            if (!hasTip_ && PlayerInfo.GetInstance ().GetLevel () >= tipLevel_) {
                go = Instantiate (Resources.Load (TIP_PATH)) as GameObject;
                go.name = type_ + "_tip";
                QuavaNixUtility.SetParent (go, parent);
                go.transform.localPosition = tipPos_;
                go.GetComponent<BuildingFuncTipItem> ().Init (type_);
                hasTip_ = true;
                return true;
            }
            return false;
        }

        public void HideTip () {
            if (go != null) {
                go.SetActive (false);
            }
        }
    }
}
