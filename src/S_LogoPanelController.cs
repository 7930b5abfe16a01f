/*
 * Editor for a society logo's sign, shape and colour. Init keeps a reference to the caller's
 * LogoInfo and changes it in place, hides the caller's object and shows this panel. Each stepper
 * click wraps one value into the range from 1 to its configured maximum, rewrites its title and
 * redraws the large preview and the small ones. OnBack shows the caller's object again. No copy is
 * kept, so the changes stay in the LogoInfo that was passed.
 */
using UnityEngine;

public class S_LogoPanelController : MonoBehaviour {
    public LogoItemController mLogoItem;

    public LogoItemController[] mMiniLogoItems = new LogoItemController[2];
    public GameObject[] mSignBtns = new GameObject[2];
    public GameObject[] mShapeBtns = new GameObject[2];
    public GameObject[] mColorBtns = new GameObject[2];
    public UILabel mSignTitle;

    public UILabel mShapeTitle;
    public UILabel mColorTitle;
    public UILabel mColorValue;
    public UILabel mBackBatnLab;
    public GameObject CloseBtn;
    public GameObject BackBtn;
    private GameObject mHideObj;

    private LogoInfo mLogoInfo;

    public void Init(LogoInfo info, GameObject hideObj) {
        mLogoInfo = info;
        mHideObj = hideObj;
        // InitBtn must run after mLogoInfo is set, because its closing zero steps read and
        // normalise that object.
        InitBtn();
        Enter();
        RefreshLogo();
    }

    private void InitBtn() {
        UIEventListener.Get(BackBtn).onClick = OnBack;
        UIEventListener.Get(mSignBtns[0]).onClick = ((go) => {
            OnSign(-1);
        });
        UIEventListener.Get(mSignBtns[1]).onClick = ((go) => {
            OnSign(1);
        });

        UIEventListener.Get(mShapeBtns[0]).onClick = ((go) => {
            OnShape(-1);
        });
        UIEventListener.Get(mShapeBtns[1]).onClick = ((go) => {
            OnShape(1);
        });

        UIEventListener.Get(mColorBtns[0]).onClick = ((go) => {
            OnColor(-1);
        });
        UIEventListener.Get(mColorBtns[1]).onClick = ((go) => {
            OnColor(1);
        });
        OnSign(0);
        OnShape(0);
        OnColor(0);
    }

    private void OnSign(int dir) {
        int max = GlobalConfig.GetInstance().logoSignMax;
        int min = 1;
        mLogoInfo.sign += dir;
        // Example with logoSignMax 5: stepping sign 5 up gives 6, which wraps to 1; stepping sign
        // 1 down wraps to 5. Shape and colour wrap the same way.
        mLogoInfo.sign = mLogoInfo.sign < min ? max : (mLogoInfo.sign > max ? min : mLogoInfo.sign);
        // The title format receives the current value and the maximum as its two arguments.
        mSignTitle.text = string.Format(LanguageManager.GetInstance().GetText("society_sign_title"), mLogoInfo.sign, max);
        RefreshLogo();
    }

    private void OnShape(int dir) {
        int max = GlobalConfig.GetInstance().logoShapeMax;
        int min = 1;
        mLogoInfo.shape += dir;
        mLogoInfo.shape = mLogoInfo.shape < min ? max : (mLogoInfo.shape > max ? min : mLogoInfo.shape);
        mShapeTitle.text = string.Format(LanguageManager.GetInstance().GetText("society_shape_title"), mLogoInfo.shape, max);
        RefreshLogo();
    }

    private void OnColor(int dir) {
        int max = GlobalConfig.GetInstance().logoColorMax;
        int min = 1;
        mLogoInfo.color += dir;
        mLogoInfo.color = mLogoInfo.color < min ? max : (mLogoInfo.color > max ? min : mLogoInfo.color);
        mColorTitle.text = string.Format(LanguageManager.GetInstance().GetText("society_color_title"), mLogoInfo.color, max);
        mColorValue.text = mLogoInfo.color + string.Empty;
        RefreshLogo();
    }

    private void Enter() {
        mBackBatnLab.text = LanguageManager.GetInstance().GetText("dialog_button_enter");
        mHideObj.SetActive(false);
        CloseBtn.SetActive(true);
        gameObject.SetActive(true);
    }

    private void OnBack(GameObject go) {
        mHideObj.SetActive(true);
        CloseBtn.SetActive(true);
        gameObject.SetActive(false);
    }

    private void RefreshLogo() {
        mLogoItem.Init(mLogoInfo, 1);
        // The small previews draw the same LogoInfo, with 0.6 as the second argument instead of 1.
        for (int i = 0; i < mMiniLogoItems.Length; i++) {
            mMiniLogoItems[i].Init(mLogoInfo, 0.6f);
        }
    }
}
