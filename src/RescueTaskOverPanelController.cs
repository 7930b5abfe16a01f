/*
 * Shows the end-of-emergency summary and sends the claim request when it is confirmed. _Init reads
 * the current emergency info from PatientManager and picks the message, the icon atlas and the
 * perfect flag from cureCount. It computes coin and experience as per-level amounts times
 * cureCount. If a bonus activity is active, a coroutine later shows the boosted amounts.
 * Confirming sends command 22307, and the reply updates task counters and currency before the
 * panel ends.
 */
using UnityEngine;
using System.Collections;

public class RescueTaskOverPanelController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/panel_EmergencyOver";
    public UISprite patientSprite;
    public UILabel desc;
    public UILabel coinValue;
    public UILabel expValue;
    public UILabel confirmLabel;
    public UISprite perfectFlag;
    public GameObject confirmBtn;
    public UILabel activityAddLab;

    private EmergencyInfo.CurrentInfo _info;
    private int coinNum;
    private int expNum;

    public static void Create()
    {
        GameObject obj = Instantiate(Resources.Load(OBJ_PATH) as GameObject) as GameObject;
        RescueTaskOverPanelController ctrl = obj.GetComponent<RescueTaskOverPanelController>();
        ctrl._Init();
    }

    private void _Init()
    {
        _info = PatientManager.GetInstance().emergencyInfo.currentInfo;

        patientSprite.spriteName = _info.patientId.ToString();
        // Three messages: none cured, all cured, or a partial count inserted into the text.
        if (_info.cureCount == 0)
        {
            desc.text = LanguageManager.GetInstance().GetText("emergency_over_all_die");
        }
        else if (_info.cureCount == _info.totalCount)
        {
            desc.text = LanguageManager.GetInstance().GetText("emergency_over_all_survive");
        }
        else
        {
            desc.text = string.Format(LanguageManager.GetInstance().GetText("emergency_over"), _info.cureCount);
        }

        // The atlas depends on whether anyone was cured; the same patient id is used as the sprite
        // name in both atlases.
        if (_info.cureCount == 0)
        {
            patientSprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/PatientIcon/PatientIconAtlas");
            patientSprite.MakePixelPerfect();
        }
        else
        {
            patientSprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/PatientCureIcon/PatientCureIconAtlas");
            patientSprite.MakePixelPerfect();
        }

        confirmLabel.text = LanguageManager.GetInstance().GetText("confirm_lab");

        // For example, an emergencyCoin of 50 and a cureCount of 3 give 150 coins.
        coinNum = PlayerInfo.GetInstance().GetCurrentLevelConfig().emergencyCoin * _info.cureCount;
        expNum = PlayerInfo.GetInstance().GetCurrentLevelConfig().emergencyExp * _info.cureCount;
        coinValue.text = coinNum.ToString();
        expValue.text = expNum.ToString();

        perfectFlag.gameObject.SetActive(_info.cureCount == _info.totalCount);

        UIEventListener.Get(confirmBtn).onClick = _OnConfirm;
		activityAddLab.gameObject.SetActive (false);
		if (ActivityManager.GetInstance().ContainActivity (ActivityEffectType.AmbulanceBonusPlus)) {
			StartCoroutine (ActivityAddAnim ());
		}
    }

	IEnumerator ActivityAddAnim()
	{
        // Waits half a second so the base amounts are shown first.
        yield return new WaitForSeconds(0.5f);
        float val = ActivityManager.GetInstance().GetEffect(ActivityEffectType.AmbulanceBonusPlus).effectValue; 
		// The effect value is a multiplier, for example 1.25 shows "+25%" and turns 150 coins into
		// ceil(187.5) = 188.
		activityAddLab.text = "+" + Mathf.FloorToInt((val - 1f) * 100f) + "%";
		coinValue.text = Mathf.CeilToInt (coinNum * val).ToString ();
		expValue.text = Mathf.CeilToInt (expNum * val).ToString ();

		activityAddLab.gameObject.SetActive (true);
		activityAddLab.transform.localScale = Vector3.one;
		activityAddLab.alpha = 1f;

		// The label grows to 1.2 times its size and back, then fades from alpha 1 to 0 over 1
		// second after a 2-second delay, and is hidden when the fade ends.
		LeanTween.scale (activityAddLab.gameObject, new Vector3 (1.2f, 1.2f, 1f), 0.5f).setLoopPingPong (2);
		TweenAlpha ta = TweenAlpha.Begin (activityAddLab.gameObject, 1f, 0f);
		ta.SetOnFinished (delegate {
			activityAddLab.gameObject.SetActive(false);
		});
		ta.delay = 2f;
		ta.PlayForward ();
	}

    private void _OnConfirm(GameObject noUse)
    {
        SocketNetCommand command = new SocketNetCommand(22307, _Success);
    	SocketDelayManager.Instance.SendDelay(command);
    }

    private void _Success(JsonValue json)
    {
        // Only a full cure triggers the share panel, the gate counter and the help task count of
        // 1.
        if (_info.cureCount == _info.totalCount)
        {
            if (!GamePlatform.GetInstance().IsDomesticPlayform() || GamePlatform.GetInstance().IsHaoyou())
            {
                FBShareController.Create(ShareType.Emergency);
            }
            GateManager.GetInstance().AddGateValue(GateConditionType.FinishEmergency);
            MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.help, 1);
        }
        // These counters advance for every finished emergency, whatever the cure count.
        MainLineManager.GetInstance().AddMainLineValue(MainLineConditionType.FinishEmergency);
        MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.help, 2);

        // Currency from the reply is applied before the panel closes.
        KnapsackManager.GetInstance().ProcessCurrency(json);
        GetComponent<UIComponent>().End();
    }
}
