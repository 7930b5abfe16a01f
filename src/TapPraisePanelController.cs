/*
 * Asks the player to rate the game for a building, then reports the answer to the server. Both
 * buttons lead to TapPraiseMark and differ only in isConfirm. After a successful reply, a refusal
 * closes the panel at once. A confirmation opens the configured praise URL and waits for the app
 * to resume; OnApplicationPause then marks the building, turns the prompt off and closes.
 */
using UnityEngine;

public class TapPraisePanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/Panel_TapPraise";

    public UILabel content1;
    public UILabel content2;
    public GameObject confirmBtn;
    public UILabel confirmBtnLab;
    public GameObject refuseBtn;
    public UILabel refuseBtnLab;

    private bool isCanBack;
    private BuildingInfo mBuilidngInfo;
    private bool isConfirm;

    /// <summary>
    /// The panel text names the building from GlobalConfig's tapPraiseBuildingId, not the passed
    /// building; the passed building is only used for its uid and state.
    /// </summary>
    public static TapPraisePanelController Create(BuildingInfo buildingInfo)
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        TapPraisePanelController script = obj.GetComponent<TapPraisePanelController>();
        script.Init(buildingInfo);

        return script;
    }

    private void Init(BuildingInfo buildingInfo)
    {
        mBuilidngInfo = buildingInfo;
        content1.text = LanguageManager.GetInstance().GetText("tap_praise_content_1");
        content2.text = string.Format(LanguageManager.GetInstance().GetText("tap_praise_content_2"), GlobalFormat.GetBuildingName(GlobalConfig.GetInstance().tapPraiseBuildingId));
        confirmBtnLab.text = LanguageManager.GetInstance().GetText("tap_praise_confirm");
        refuseBtnLab.text = LanguageManager.GetInstance().GetText("tap_praise_refuse");

        UIEventListener.Get(confirmBtn).onClick = OnConfirmBtn;
        UIEventListener.Get(refuseBtn).onClick = OnRefuseBtn;
    }

    private void OnConfirmBtn(GameObject go)
    {
        isConfirm = true;
        TapPraiseMark();
    }

    private void OnRefuseBtn(GameObject go)
    {
        isConfirm = false;
        TapPraiseMark();
    }

    private void TapPraiseMark()
    {
        // Command 22023 also gets End as its second callback, so that path closes the panel
        // without changing any flags.
        SocketNetCommand command = new SocketNetCommand(22023, TapPraiseSuccess, End);
        command.AddField("buildId", mBuilidngInfo.uid);
        // The mark is 5 for confirm and -1 for refuse.
        command.AddField("mark", isConfirm ? 5 : -1);
        SocketDelayManager.Instance.SendDelay(command);
    }

    private void TapPraiseSuccess(JsonValue json)
    {
        // isCanBack lets the resume handler act only after the server has replied.
        isCanBack = true;

        if (isConfirm)
        {
            GamePlatform.GetInstance().GoToURL(GlobalConfig.GetInstance().tapPraiseUrl);
        }
        else
        {
            // Records that the prompt may no longer be opened, then closes.
            PlayerInfo.GetInstance().SetCanOpenTapPraise(false);
            End(null);
        }
    }

    /// <summary>
    /// Runs on resume after the reply; refusals end as soon as the reply arrives and never come back.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause && isCanBack)
        {
            // 标记无论是什么结果都已经接收过了无须要再检查
            if (isConfirm)
            {
                // Only a confirmation moves the building to SkipBuild; both answers turn the
                // prompt off.
                mBuilidngInfo.UpdateState(QuavaNixObjState.SkipBuild);
            }

            PlayerInfo.GetInstance().SetCanOpenTapPraise(false);
            End(null);
        }
    }

    private void End(JsonValue json)
    {
        GetComponent<UIComponent>().End();
    }
}
