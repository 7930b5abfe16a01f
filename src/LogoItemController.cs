/*
 * Shows a society logo by turning a LogoInfo into sprite names for the sign and shape sprites;
 * Init stores the info first because the refresh reads mInfo.
 */
using UnityEngine;

/// <summary>
/// 社团LogoItem控制器
/// </summary>
public class LogoItemController : MonoBehaviour {
    /// <summary>
    /// 左上角的符号
    /// </summary>
    public UISprite mSign;
    /// <summary>
    /// 本体形状
    /// </summary>
    public UISprite mShape;
    /// <summary>
    /// Logo信息
    /// </summary>
    public LogoInfo mInfo;

    public void Init(LogoInfo info,float scaleSize=LogoInfo.miniSize) {
        mInfo = info;
        RefrshLogo(scaleSize);
    }

    /// <summary>
    /// 刷新Logo
    /// </summary>
    private void RefrshLogo(float scaleSize) {
        string signCode = string.Empty;
        // Left-pads the sign number with zeros to four digits, e.g. sign 7 gives "0007" and the
        // sprite badge_icon_0007; a number with four or more digits gets no padding.
        for (int i = 0; i < 4 - mInfo.sign.ToString().Length; i++) {
            signCode += "0";
        }
        signCode += mInfo.sign.ToString();
        mSign.spriteName = string.Format("badge_icon_{0}", signCode);
        mShape.spriteName = string.Format("badge_{0}_{1}", mInfo.shape, mInfo.color);
        RefreshSize(scaleSize);
    }

    private void RefreshSize(float scaleSize) {
    }
}
