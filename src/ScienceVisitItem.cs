using UnityEngine;

/// <summary>
/// 科研院拜访小项脚本.
/// </summary>
public class ScienceVisitItem : MonoBehaviour {
	/// <summary>
	/// 名字Lab.
	/// </summary>
	public UILabel disName;
	/// <summary>
	/// 等级Lab.
	/// </summary>
	public UILabel level;
	/// <summary>
	/// 图片.
	/// </summary>
	public UISprite icon;

	/// <summary>
	/// 刷新UI显示.
	/// </summary>
	public void Refresh(TechInfo info){
		disName.text = GlobalFormat.GetScienceName((int)info.Id);
		icon.spriteName = ((int)info.Id).ToString();
        icon.MakePixelPerfect();
        // The icon is shrunk to a fixed scale after MakePixelPerfect so that icons of any source
        // size fit the row.
        icon.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
		level.text = string.Format(LanguageManager.GetInstance().GetText("xxlevel_format"), info.level);
	}
}
