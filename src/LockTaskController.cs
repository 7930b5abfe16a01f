/*
 * Plays a one-shot animation that brings the task button into view. Create instantiates the panel
 * under the UI anchor and calls Init, which hides the effects and background, sets a
 * language-suffixed sprite and starts Move. Move shows the view effect for 0.8 s, then MoveShow
 * swaps to the show effect and tweens the panel to a fixed local point. When the tween finishes,
 * the guide advances, the panel ends and the main UI's task button appears.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LockTaskController : MonoBehaviour {
    public const string GUI_PATH = "GuiPrefab/Panel_lockTask";

    public GameObject lockShowEffect;
    public GameObject lockViewEffect;
    public GameObject bg;
    public UISprite sprite;

    /// <summary>
    /// Guards MoveShow so the tween and its completion actions run at most once per panel.
    /// </summary>
    private bool isMove;

    public static LockTaskController Create()
    {
        GameObject panelObject = Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);

        NGUIUtility.SetParent(panelObject, UIManager.GetInstance().GetUIAnchor());

        LockTaskController res = panelObject.GetComponent<LockTaskController>();

        res.Init();

        return res;
    }

    void Init(){
        bg.SetActive (false);
        lockShowEffect.SetActive (false);
        lockViewEffect.SetActive (false);
        // 设置文字
        sprite.spriteName = "ZJM-RW" + LanguageManager.GetInstance().GetLanguageSuffix();
        sprite.MakePixelPerfect();
        StartCoroutine (Move());
    }

    IEnumerator Move(){
        if (!GuideManager.GetInstance().IsGuiding()) {
            GameManager.GetInstance().isShowLockTask = false;
        }
        // Yielding a plain value resumes a Unity coroutine on the next frame, so the view effect
        // turns on one frame after Init.
        yield return 1;
        lockViewEffect.SetActive (true);
        yield return new WaitForSeconds (0.8f);
        MoveShow(new Vector3(-574.7f, -277.1f, 0));
    }

    void MoveShow(Vector3 target){
        if (isMove == false) {
            isMove = true;
            lockViewEffect.SetActive (false);
            lockShowEffect.SetActive (true);
            bg.SetActive (true);

            // The guide step, panel end and button activation all wait for the 1.5 s move to
            // complete, and run in that order.
            transform.DOLocalMove (target, 1.5f).OnComplete (() => {
                GuideManager.GetInstance ()._NextStep ();
                gameObject.GetComponent<UIComponent> ().End ();
                MainUIController.instance.taskBt.SetActive (true);
            });
        }
    }
}
