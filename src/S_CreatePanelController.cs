/*
 * Form for founding a new society or editing the player's own. Init builds a working SocietyInfo
 * holding a copy of the given logo, fills it from the current society when editing, and wires
 * stepper buttons that cycle type, join level and language within fixed ranges. Creating runs
 * validation, then a cost confirmation dialog, then a coin check, and only then the found request.
 * Saving validates and sends the edit request. Both replies reach CreateOrEditSuccess, which
 * copies the edited logo back to the caller's LogoInfo and, when the reply has a societyId,
 * updates the stored society info.
 */
using UnityEngine;

public class S_CreatePanelController : MonoBehaviour {
    //手动编辑logo按钮
    public GameObject mLogoBtn;
    public S_LogoPanelController mLogoPanel;
    public LogoItemController mLogoItem;
    //类型标题
    public UILabel mTypeTitle;
    //类型数值
    public UILabel mTypeValue;
    public GameObject[] mType_Btns = new GameObject[2];
    //等级限制标题
    public UILabel mLimitTitle;
    //等级限制数值
    public UILabel mLimitValue;
    public GameObject[] mLimit_Btns = new GameObject[2];
    //公会语言标题
    public UILabel mLanguageTitle;
    //公会语言数值
    public UILabel mLanguageValue;
    public GameObject[] mLanguage_Btns = new GameObject[2];
    //公会名称标题
    public UILabel mNameTitle;
    //公会昵称输入框
    public UIInput mNameInput;
    //公会昵称数值
    public UILabel mNameValue;
    //编辑不显示的物体
    public GameObject mEditorHide;
    //公会描述标题
    public UILabel mDescTitle;
    //公会描述输入框
    public UIInput mDescInput;
    //公会描述数值
    public UILabel mDescValue;
    //编辑名称按钮
    public GameObject editNameBtn;
    //创建按钮
    public GameObject mSaveOrCreateBtn;
    public UILabel mSaveOrCreateLab;
    //为了关闭暑促的collider
    public BoxCollider mBGinput;

    /// <summary>
    /// Working copy that the form edits; it is replaced on each Init.
    /// </summary>
    private SocietyInfo mInfo = new SocietyInfo();
    /// <summary>
    /// The caller's logo, which receives the edits in CreateOrEditSuccess.
    /// </summary>
    private LogoInfo mSocietyLogo;
    private bool NetEvening = false;

    /// <summary>
    /// 社团控制器
    /// </summary>
    private SocietyPanelController mControl;
    /// <summary>
    /// Chooses between found and edit behaviour: the button handler, the labels and the branch
    /// taken in CreateOrEditSuccess.
    /// </summary>
    private bool mIsCreate;

    public S_CreatePanelController Init(LogoInfo info, bool isCreate, SocietyPanelController control) {
        InitLab(isCreate);
        mIsCreate = isCreate;
        mInfo = new SocietyInfo();
        mControl = control;
        // The logo panel edits mInfo.logoInfo in place, not the caller's object;
        // CreateOrEditSuccess later copies it back to the caller.
        mInfo.logoInfo = new LogoInfo();
        mSocietyLogo = info;
        mInfo.logoInfo.Copy(mSocietyLogo);

        mBGinput.enabled = isCreate;
        // Editing starts from the current society's values; creating keeps a fresh SocietyInfo.
        if (!isCreate)
            InitDefault();
        EventDelegate.Add(mNameInput.onChange, OnNameInputChange);
        InitBtn(isCreate);
        RefreshLogo();
        return this;
    }

    private void OnNameInputChange() {
        // Strips leading whitespace on every edit, so a name cannot start with spaces; OnCreate
        // later trims both ends.
        mNameInput.value = mNameInput.value.TrimStart();
    }

    private void InitDefault() {
        mInfo.Copy(SocietyManager.GetInstance().GetSocietyInfo());
        mNameValue.text = mInfo.societyName;
        mDescValue.text = mInfo.societyDesc;
    }

    private void InitLab(bool isCreate) {
        mNameTitle.text = GetText("society_name");
        mDescTitle.text = GetText("society_desc");
        mLogoBtn.GetComponentInChildren<UILabel>().text = GetText("edit_lab");
        mTypeTitle.text = GetText("society_type");
        mLimitTitle.text = GetText("lv_limit");
        mLanguageTitle.text = GetText("society_language");

        if (isCreate)
            mNameValue.text = GetText("please_input_society_name");
        if (isCreate)
            mDescValue.text = GetText("please_input_society_desc");
        mSaveOrCreateLab.text = isCreate ? GetText("society_create") : GetText("save");
    }

    private void InitBtn(bool isCreate) {
        //类型按钮
        UIEventListener.Get(mType_Btns[0]).onClick = ((go) => {
            OnType(-1);
        });
        UIEventListener.Get(mType_Btns[1]).onClick = ((go) => {
            OnType(1);
        });
        // A step of 0 only pulls the stored value into range and writes the label.
        OnType(0);
        //限制按钮
        UIEventListener.Get(mLimit_Btns[0]).onClick = ((go) => {
            OnLimit(-1);
        });
        UIEventListener.Get(mLimit_Btns[1]).onClick = ((go) => {
            OnLimit(1);
        });
        OnLimit(0);
        //语言按钮
        UIEventListener.Get(mLanguage_Btns[0]).onClick = ((go) => {
            OnLanguage(-1);
        });
        UIEventListener.Get(mLanguage_Btns[1]).onClick = ((go) => {
            OnLanguage(1);
        });
        // Creating starts from the default society language, while editing keeps the current one.
        // No OnLanguage(0) call is made, so the value is shown without range wrapping.
        if (isCreate) {
            mInfo.societyLanguage = (int)LanguageManager.GetInstance().GetDefaultSocietyLanguage();
        }
        mLanguageValue.text = GetText("society_language_" + mInfo.societyLanguage);
        //手动编辑logo按钮
        UIEventListener.Get(mLogoBtn).onClick = ((go) => {
            // Hands the working logo to the logo panel, which changes it in place and hides this
            // form until its back button is pressed.
            mLogoPanel.Init(mInfo.logoInfo, gameObject);
        });
        if (isCreate) {
            mEditorHide.SetActive(true);
            UIEventListener.Get(mSaveOrCreateBtn).onClick = OnCreate;
            UIEventListener.Get(editNameBtn).onClick = OnEditName;
        } else {
            mEditorHide.SetActive(false);
            UIEventListener.Get(mSaveOrCreateBtn).onClick = OnSave;
        }
    }

    private void OnEditName(GameObject go) {
        mNameInput.isSelected = true;
    }

    private void OnSave(GameObject go) {
        mDescInput.value = mDescInput.value.Trim();
        BJDebug.Log("====================================保存公会信息=======================================");
        // A label that still holds its prompt text means that field was never filled.
        if (mNameValue.text == GetText("please_input_society_name")) {
            WeakTip.CreateTip(GetText("please_input_society_name"));
            return;
        }

        if (mDescValue.text == GetText("please_input_society_desc")) {
            WeakTip.CreateTip(GetText("please_input_society_desc"));
            return;
        }

        // A description over 150 in this length measure is rejected; exactly 150 passes.
        if (BJUtility.GetStringCharacterLength(mDescValue.text) > 150) {
            WeakTip.CreateTip(GetText("society_desc_limit"));
            return;
        }

        CallSave();
    }

    private void CallSave() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)(NetProtocol.SOCIETY_EDIT_INFO), CreateOrEditSuccess, Fail);
        // The description is DES-encrypted before sending, and the join level is parsed back from
        // the label that OnLimit writes.
        command.AddField("desc", CryptUtility.DESEncrypt(mDescValue.text));
        command.AddField("type", (int)mInfo.societyType);
        command.AddField("logoInfo", mInfo.logoInfo.ToJson());
        command.AddField("language", mInfo.societyLanguage);
        command.AddField("joinLevel", int.Parse(mLimitValue.text));
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    /// <summary>
    /// Both the found and the edit replies land here, and NetEvening is cleared for both.
    /// </summary>
    private void CreateOrEditSuccess(JsonValue json) {
        if (mSocietyLogo != null) {
            mSocietyLogo.Copy(mInfo.logoInfo);
        }
        NetEvening = false;
        KnapsackManager.GetInstance().ProcessCurrency(json, false);
        // Society data is updated only when the reply includes a societyId.
        if (json.Get("societyId") != null) {
            mInfo.societyDesc = mDescValue.text;
            if (!mIsCreate) {
                SocietyManager.GetInstance().GetSocietyInfo().CallEdit(mInfo);
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("society_edit_suceess"));
            } else {
                // On creation, the id and name are taken from the reply rather than from the form.
                // The member data is then initialised and the main controller is told about the
                // new society.
                mInfo.societyId = json.Get("societyId").GetString();
                mInfo.societyName = json.Get("societyDetail").Get("name").GetString();
                SocietyManager.GetInstance().GetSocietyInfo().CallEdit(mInfo);
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("society_create_suceess"));
                SocietyManager.GetInstance().InitMyMember();
                mControl.CallCreate();
            }
        }
    }

    private void Fail(JsonValue json) {
        NetEvening = false;
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    private void OnCreate(GameObject go) {
        mNameInput.value = mNameInput.value.Trim();
        mDescInput.value = mDescInput.value.Trim();

        // Lengths are read from the labels, not the input fields, in the unit counted by
        // GetStringCharacterLength. The checks below stop at the first failure, and the cooldown
        // is checked last.
        int nameLength = BJUtility.GetStringCharacterLength(mNameValue.text);
        int descLenght = BJUtility.GetStringCharacterLength(mDescValue.text);
        if (mNameValue.text == GetText("please_input_society_name")) {
            WeakTip.CreateTip(GetText("please_input_society_name"));
            return;
        }
        //宽字符算两个，中文，全角符号等
        if (string.IsNullOrEmpty(mDescInput.value)) {
            WeakTip.CreateTip(GetText("please_input_society_desc"));
            return;
        }
        // Example: 2 wide characters count as 4 and pass, while 21 narrow characters fail.
        if (nameLength < 4 || nameLength > 20) {
            WeakTip.CreateTip(GetText("society_name_limit"));
            return;
        }

        if (descLenght > 150) {
            WeakTip.CreateTip(GetText("society_desc_limit"));
            return;
        }

        if (SocietyManager.GetInstance().InCold()) {
            WeakTip.CreateTip(GetText("server_sc_1206"));
            return;
        }

        CreateTip(go);
    }

    /// <summary>
    /// Creation costs coins set by GlobalConfig.costMoneyOfCreateSociety; confirming this dialog
    /// calls CheckCost.
    /// </summary>
    private void CreateTip(GameObject go) {
        ConfirmDlg.CreateTitleCostDlg(GetText("society_create"), GetText("society_create_desc"), new KnapsackItem(KnapsackType.Coin, GlobalConfig.GetInstance().costMoneyOfCreateSociety), CheckCost, string.Empty);
    }

    private void CheckCost(GameObject go) {
        // CallCreate is passed as the callback of the coin check.
        KnapsackManager.GetInstance().IsItemEnough(new KnapsackItem(KnapsackType.Coin, GlobalConfig.GetInstance().costMoneyOfCreateSociety), true, CallCreate);
    }

    private void CallCreate(GameObject go) {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)(NetProtocol.SOCIETY_FOUND), CreateOrEditSuccess, Fail);
        command.AddField("name", mNameValue.text);
        command.AddField("desc", CryptUtility.DESEncrypt(mDescValue.text));
        command.AddField("type", (int)mInfo.societyType);
        command.AddField("language", mInfo.societyLanguage);
        command.AddField("logoInfo", mInfo.logoInfo.ToJson());
        command.AddField("joinLevel", int.Parse(mLimitValue.text));
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void OnType(int dir) {
        int min = 1;
        int max = 3;
        int value = (int)mInfo.societyType;
        value += dir;
        // Wraps within 1 to 3: from 3, a step of +1 gives 4, which becomes 1; from 1, a step of -1
        // gives 0, which becomes 3.
        value = value < min ? max : (value > max ? min : value);
        mInfo.societyType = (SocietyType)value;
        mTypeValue.text = GetText("society_type_" + (int)mInfo.societyType);
    }

    private void OnLimit(int dir) {
        // The join level ranges from the society building's open level up to the player's maximum
        // level.
        int min = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Society).openLevel_;
        int max = PlayerInfo.GetInstance().GetMaxLevel();
        mInfo.joinLevel += dir;
        // Example with min 10 and max 60: stepping 10 down gives 9, which wraps to 60; stepping 60
        // up wraps to 10.
        mInfo.joinLevel = mInfo.joinLevel < min ? max : (mInfo.joinLevel > max ? min : mInfo.joinLevel);
        mLimitValue.text = mInfo.joinLevel + string.Empty;
    }

    private void OnLanguage(int dir) {
        int min = 1;
        int max = 3;
        mInfo.societyLanguage += dir;
        mInfo.societyLanguage = mInfo.societyLanguage < min ? max : (mInfo.societyLanguage > max ? min : mInfo.societyLanguage);
        mLanguageValue.text = GetText("society_language_" + mInfo.societyLanguage);
    }


    private void RefreshLogo() {
        // Called only from Init, after the working logo copy has been made.
        mLogoItem.Init(mInfo.logoInfo, 1);
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
