/*
 * Builds the main settings panel. Init localizes every label and reflects the stored music, sound
 * and build-line settings in their check sprites. It shows the redeem button only on domestic
 * platforms and the Facebook entry only off China servers, then wires every click. Toggle handlers
 * flip a SessionManager setting, save it at once, push it to the live audio or scene objects, then
 * redraw the sprite from the saved value. Navigation handlers open another panel and, except for
 * the patient book, end this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SettingPanelController : MonoBehaviour {
    private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_Setting";

    private bool NetEvening = false;

    //标题
    public UILabel mTitle = null;

    //语言系统
    public GameObject mLanguage = null;

    //帮助
    public GameObject mHelp = null;

    //重置游戏
    public GameObject mReset = null;

    //病人名册
    public GameObject mPatient = null;

    //官方脸书
    public GameObject mFaceBook = null;

    //服务合同
    public GameObject mDeal = null;

    //反馈
    public GameObject mFeedback = null;
    //音乐开关
    public GameObject mMusic = null;
    public GameObject mMusicSprite = null;
    public UILabel mMusicLab = null;

    //音效开关
    public GameObject mEffect = null;
    public GameObject mEffectSprite = null;
    public UILabel mEffectLab = null;

    //建筑连线
    public GameObject mBuildLine = null;
    public UILabel mBuildLineLab = null;
    public GameObject mBuildLineSprite = null;

    //兑换
    public GameObject   mRedeemBtn = null;
    public UILabel      mRedeenBtnLab  = null;

    //全屏
    public GameObject mFullScreenBtn = null;
    public UILabel mFullScreenLab = null;
	public GameObject mFullScreenSecSpr = null;

    public static SettingPanelController Create() {
        GameObject prefab = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
        SettingPanelController handler = prefab.GetComponent<SettingPanelController>();
        handler.Init();
        return handler;
    }

    private void Init() {
        mTitle.text = GetText("set_lab");
        mMusicLab.text = GetText("BGM_lab");
        mEffectLab.text = GetText("sound_effect");
        mBuildLineLab.text = GetText("build_line");
        mFullScreenLab.text = GetText("full_screen");
		mRedeenBtnLab.text = GetText("redeem_gift");

        mLanguage.GetComponentInChildren<UILabel>().text = GetText("language_lab");
        mHelp.GetComponentInChildren<UILabel>().text = GetText("help_lab");
        mReset.GetComponentInChildren<UILabel>().text = GetText("reset_game");
        mPatient.GetComponentInChildren<UILabel>().text = GetText("patient_book");
        mFaceBook.GetComponentInChildren<UILabel>().text = GetText("facebook_lab");
        mDeal.GetComponentInChildren<UILabel>().text = GetText("deal_lab");
        mFeedback.GetComponentInChildren<UILabel>().text = GetText("feedback_lab");

        mMusicSprite.SetActive      (SessionManager.GetInstance().GetIsMusicOn());
        mEffectSprite.SetActive     (SessionManager.GetInstance().GetIsSoundOn());

        if(GamePlatform.GetInstance().IsDomesticPlayform())
        {
            mRedeemBtn.SetActive        (true);
            UIEventListener.Get(mRedeemBtn).onClick = OnRedeemBtn;
        }
        else
        {
            mRedeemBtn.SetActive        (false);
        }
        
        //事件注册
        UIEventListener.Get(mLanguage).onClick = OnLanguage;
        UIEventListener.Get(mHelp).onClick = OnHelp;
        UIEventListener.Get(mReset).onClick = OnReset;
        UIEventListener.Get(mPatient).onClick = OnPatient;
       
        // The Facebook entry is hidden here and left without a handler; elsewhere it opens the
        // localized fan page address.
        if (SessionManager.GetInstance().IsChinaServer()) {//国服
            NGUITools.SetActive(mFaceBook, false);
        } else {
            UIEventListener.Get(mFaceBook).onClick = OnFB;
        }
       
        UIEventListener.Get(mDeal).onClick = OnDeal;
        UIEventListener.Get(mFeedback).onClick = OnFeekback;

        UIEventListener.Get(mMusic).onClick = OnMusic;
        UIEventListener.Get(mEffect).onClick = OnEffect;
        UIEventListener.Get(mBuildLine).onClick = OnHideBuildLine;

        mBuildLineSprite.SetActive(SessionManager.GetInstance().GetIsShowBuildLine());

        // The full-screen button is hidden in every case, and nothing in this panel turns it back
        // on.
        mFullScreenBtn.SetActive(false);
    }

    private void OnHideBuildLine(GameObject go)
    {
        // The current value is read, its inverse stored and saved at once. All later reads go
        // through SessionManager, so the scene and the sprite follow what was saved.
        SessionManager.GetInstance().SetShowBuildLine(!SessionManager.GetInstance().GetIsShowBuildLine());
        SessionManager.GetInstance().Save();
        // The scene object manager may not exist, so line visibility is pushed only when it does;
        // the saved setting changes either way.
        if(QuavaNix.QuavaNixObjManager.instance != null) {
            QuavaNix.QuavaNixObjManager.instance.SetLineHide(SessionManager.GetInstance().GetIsShowBuildLine());
        }
        mBuildLineSprite.SetActive(SessionManager.GetInstance().GetIsShowBuildLine());
    }

    private void OnEffect(GameObject go)
    {
        SessionManager.GetInstance().SetSoundOn(!SessionManager.GetInstance().GetIsSoundOn());
        SessionManager.GetInstance().Save();
        // muteSound is the inverse of sound-on: turning sound off sets muteSound to true.
        Audio2DManager.instance.muteSound = !SessionManager.GetInstance().GetIsSoundOn();

        if(QuavaNix.QuavaNixObjManager.instance != null) { 
            // Each Simple3DEffect registered with the scene manager is muted or unmuted too, so
            // in-scene 3D effects follow the same setting as 2D sound.
            List<Simple3DEffect> list = QuavaNix.QuavaNixObjManager.instance.simple3DList;
            for (int i = 0; i < list.Count; i++) {
                list[i].mute = !SessionManager.GetInstance().GetIsSoundOn();
            }
        }

        mEffectSprite.SetActive(SessionManager.GetInstance().GetIsSoundOn());
    }

    private void OnMusic(GameObject go)
    {
        SessionManager.GetInstance().SetMusicOn(!SessionManager.GetInstance().GetIsMusicOn());
        SessionManager.GetInstance().Save();
        // Only background music is affected; the sound-effect mute is left unchanged.
        Audio2DManager.instance.muteBGM = !SessionManager.GetInstance().GetIsMusicOn();
        mMusicSprite.SetActive(SessionManager.GetInstance().GetIsMusicOn());
    }
    //点击跳转语言设置
    private void OnLanguage(GameObject go) {
        // The next panel is opened before this one ends; the language panel's Return button builds
        // a fresh settings panel.
        LanguageSettingPanelController.Create();
        gameObject.GetComponent<UIComponent>().End();
        BJDebug.LogWarning("打开语言选择界面");
    }
    //帮助界面
    private void OnHelp(GameObject go) {
        IntroducePanelController.Create();
        gameObject.GetComponent<UIComponent>().End();
        BJDebug.LogWarning("打开帮助界面");
    }
    //重置
    private void OnReset(GameObject go) {
        ResetPanelController.Create();
        gameObject.GetComponent<UIComponent>().End();
    }
    //病人名册
    private void OnPatient(GameObject go) {
        // Unlike the other navigation buttons, the patient book opens over this panel without
        // ending it.
        PatientMapController.Create(null);
    }
    //点击跳转FB主页
    private void OnFB(GameObject go) {
        // The fan page and the feedback target both come from localized text entries, so each
        // language can point to its own address.
        string url = LanguageManager.GetInstance().GetText("facebook_fans");
        GamePlatform.GetInstance().GoToURL(url);
        BJDebug.LogWarning("打开脸书界面");
    }
    //点击跳转服务合同
    private void OnDeal(GameObject go) {
        BJDebug.LogWarning("打开服务合同界面");
    }
    private void OnFeekback(GameObject go)
    {
        string url = LanguageManager.GetInstance().GetText("feedback_email");
        GamePlatform.GetInstance().GoToURL(url);
    }

    //兑换码
    private void OnRedeemBtn(GameObject go)
    {
        // Reachable only on domestic platforms, where Init registered this handler.
        RedeemCodePanelCtrl.Create();
        gameObject.GetComponent<UIComponent>().End();
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
