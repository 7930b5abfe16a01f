/*
 * Fills an NGUI panel with one clerk's name, level, icon and mastery list, and can open a
 * StarClerkInfoController at the panel's position when clicked. Init stores the clerk, hides the
 * skill template and then populates each assigned widget; unassigned widgets are skipped.
 */
using System.Collections.Generic;

public class ClerkInfoControl : UnityEngine.MonoBehaviour
{
    private ClerkInfo mInfo;
    public UILabel Name;
    public UILabel Lv;
    public UISprite Icon;
    public UnityEngine.GameObject SkillChild;
    public UIGrid SkillParent;

    public void Init(ClerkInfo info, bool isClick = false)
    {
        this.mInfo = info;
        if (this.SkillChild)
        {
            this.SkillChild.SetActive(false);
        }
        // The click handler is attached only when isClick is true; calling Init again with false
        // leaves an earlier handler in place.
        if (isClick)
        {
            UIEventListener.Get(this.gameObject).onClick = OnClickClerkInfo;
        }
        this.InitComponent();
    }
    private void OnClickClerkInfo(UnityEngine.GameObject go)
    {
        StarClerkInfoController _Control = StarClerkInfoController.Create(this.mInfo);
        _Control.transform.position = this.transform.position;
    }
    private void InitComponent()
    {
        if (this.Name)
        {
            this.Name.text = this.mInfo.name;
        }
        if (this.Lv)
        {
            this.Lv.text = this.mInfo.level + string.Empty;
        }
        if (this.Icon)
        {
            this.Icon.spriteName = this.mInfo.config.icon + string.Empty;
            this.Icon.MakePixelPerfect();
            this.Icon.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 0.8f);
        }
        if (this.SkillChild && this.SkillParent)
        {
            List<MasteryItem> _MasterList = this.mInfo.skillInfo.GetMasteryInfoIsArr();
            // Existing skill rows are cleared before rebuilding, so repeated Init calls do not
            // stack rows; each row is a clone of the hidden template, activated and given one
            // MasteryItem.
            NGUIUtility.ClearChildren(this.SkillParent.gameObject, 0);
            for (int i = 0; i < _MasterList.Count; ++i)
            {
                UnityEngine.GameObject _Skill = NGUITools.AddChild(this.SkillParent.gameObject, this.SkillChild);
                _Skill.SetActive(true);
                MasteryItemControl _MasterItem = _Skill.GetComponent<MasteryItemControl>();
                _MasterItem.Init(_MasterList[i]);
            }
            this.SkillParent.Reposition();
        }
    }
}
