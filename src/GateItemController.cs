/*
 * Shows one level button on the level screen, styled by comparing its number with GateManager's
 * current gate id, and opens that level's panel when clicked. Init stores the parent panel and
 * calls UpdateState, which sets the state OnOpen checks as well as the sprite and label.
 */
using UnityEngine;
/// <summary>
/// 关卡界面关卡子项的控制脚本
/// </summary>
public class GateItemController : MonoBehaviour
{
  public UISprite mBg;
  public UILabel mContent;
  private GatePanelController mControl;
  private GateState mState = GateState.Normal;
  private bool NetEvening = false;
  private const string UNOPEN = "GK-Unopened";
  private const string SELECTED = "GK-selected";
  private const string NORMAL = "GK-normal";
  private int thisNum;

  public void Init(GatePanelController control, int num)
  {
    mControl = control;
    UpdateState(num);
    UIEventListener.Get(gameObject).onClick = OnOpen;
  }

  private void OnOpen(GameObject go)
  {
    // Unopened levels only show a tip; otherwise the item panel opens and the parent panel's
    // UIComponent is ended.
    if (mState == GateState.Selected || mState == GateState.Normal)
    {

      GateItemPanelController.Create(thisNum);

      mControl.GetComponent<UIComponent>().End();
    }
    else
    {
      WeakTip.CreateTip(LanguageManager.GetInstance().GetText("gate_item_unopend"));
    }
  }

  /// <summary>
  /// Updates the state.
  /// </summary>
  /// <param name="num">Number.</param>
  public void UpdateState(int num)
  {
    //把关卡分类
    if (GateManager.GetInstance().GetGateId() == num)
    {
      // Example: with current gate 5, item 5 is Selected, item 7 is Unopened with a blank label,
      // and item 3 is Normal.
      mState = GateState.Selected;
    }
    else if (GateManager.GetInstance().GetGateId() < num)
    {
      mState = GateState.Unopened;
    }
    else
    {
      mState = GateState.Normal;
    }

    thisNum = num;

    //根据状态设置皮肤
    switch (mState)
    {
      case GateState.Unopened:
        mBg.spriteName = UNOPEN;
        mContent.text = string.Empty;
        break;
      case GateState.Selected:
        mBg.spriteName = SELECTED;
        mContent.text = num.ToString();
        break;
      case GateState.Normal:
        mBg.spriteName = NORMAL;
        mContent.text = num.ToString();
        break;
      default:
        break;
    }
  }

  private enum GateState
  {
    Unopened,
    Selected,
    Normal
  }
}
