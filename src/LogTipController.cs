/*
 * Shows a log message tip that slides in from the right, stays for four seconds, then slides out
 * and destroys itself. The close button and the timer both lead to HideAnim. The isClose flag
 * makes the slide-out, the TipManager call and the destroy happen only once per tip, whichever
 * comes first.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LogTipController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/Tip/LogTipPanel";

    public UILabel tipContent;
    public GameObject close;
    private bool isClose;

    public static LogTipController Create(string tip)
    {
        GameObject obj = Instantiate(Resources.Load(GUI_PATH) as GameObject);
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        LogTipController script = obj.GetComponent<LogTipController>();

        script.Init(tip);
        return script;
    }
    
    private void Init(string content)
    {
        tipContent.text = content;
        isClose = false;
        UIEventListener.Get(close).onClick = CloseTip;
        ShowAnim();
    }

    private void ShowAnim()
    {
        // Starts at x 925 and slides 545 units left to x 380 over half a second; y stays at 179.
        transform.localPosition = new Vector3(925, 179);
        transform.DOLocalMove(new Vector3(380, 179), 0.5f).OnComplete(() =>
        {
            StartCoroutine(DelayHide());
        });
    }

    private IEnumerator DelayHide()
    {
        // The four-second stay counts from the end of the slide-in, so the tip is gone about five
        // seconds after it appears.
        yield return new WaitForSeconds(4);
        HideAnim();
    }

    private void HideAnim()
    {
        // A second call, from the timer after a button close or the reverse, stops here and does
        // nothing.
        if (isClose)
        {
            return;
        }

        isClose = true;
        transform.DOLocalMove(new Vector3(925, 179), 0.5f).OnComplete(() =>
        {
            // Before destroying itself, the tip calls TipManager's DelayCreateNewLogTip, so the
            // next log tip is requested only after this one leaves.
            TipManager.GetInstance().DelayCreateNewLogTip();
            Destroy(gameObject);
        });
    }

    private void CloseTip(GameObject go)
    {
        HideAnim();
    }
}
