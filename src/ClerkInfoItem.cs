using UnityEngine;
using DG.Tweening;

/// <summary>
/// One clerk in the clerk panel's lists: icon, name, level and a red point when the bag holds
/// equipment the clerk could wear in an empty slot. Clicking selects it in the panel; the selected
/// item wobbles (Anim) until the panel kills its tween.
/// </summary>
public class ClerkInfoItem : MonoBehaviour
{
    public UISprite mIcon;
    public UILabel mName;
    public UILabel mLevel;
    public GameObject mRedPoint;
    //摇摆的部分
    public GameObject mAnim;

    public ClerkInfo mClerkInfo { get; private set; }

    public static ClerkInfoItem Create(GameObject preItem, GameObject parent, ClerkInfo info)
    {
        GameObject go = NGUITools.AddChild(parent, preItem);
        go.SetActive(true);
        ClerkInfoItem item = go.GetComponent<ClerkInfoItem>();
        UIEventListener.Get(go).onClick = item.OnClick;
        item.Refresh(info);
        return item;
    }

    /// <summary>
    /// A new info moves the level listener to it; null redraws the current one.
    /// </summary>
    public void Refresh(ClerkInfo info)
    {
        if (info != null && info != mClerkInfo)
        {
            ClearClerkInfoListener();
            mClerkInfo = info;
            mClerkInfo.AddLevelListener(RefreshLevel);
        }
        if (mClerkInfo == null)
        {
            return;
        }
        mIcon.spriteName = mClerkInfo.config.icon.ToString();
        mName.text = mClerkInfo.name;
        RefreshLevel();
        mRedPoint.SetActive(EquipManager.GetInstance().isEquipDressOfType(mClerkInfo));
    }

    private void RefreshLevel()
    {
        mLevel.text = mClerkInfo.level.ToString();
    }

    public void ClearClerkInfoListener()
    {
        if (mClerkInfo != null)
        {
            mClerkInfo.RemoveLevelListener(RefreshLevel);
        }
    }

    /// <summary>
    /// Swings between -3 and 1 degrees until DOTween.Kill is called on mAnim's transform.
    /// </summary>
    public void Anim()
    {
        mAnim.transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, 1), 0.3f).OnComplete(() =>
        {
            mAnim.transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, -3), 0.3f).OnComplete(Anim);
        });
    }

    private void OnClick(GameObject go)
    {
        ClerkInfoController root = GetComponentInParent<ClerkInfoController>();
        if (root != null)
        {
            root.RefreshCur(this);
        }
    }

    private void OnDestroy()
    {
        ClearClerkInfoListener();
    }
}
