/*
 * Animates a newly used lasting rune into its slot on the main UI. Create stores the rune info and
 * calls Init, which hides the effects, shrinks the icon to almost nothing and starts MoveToTop.
 * MoveToTop waits frame by frame until the main UI has an entry for the rune's effect type and
 * hides that entry. It then plays a change effect with the icon enlarged, shrinks the icon after a
 * second and calls moveAnim with the entry's world position. moveAnim tweens the panel there, then
 * shows the entry again and ends the panel.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class UseContinuedRuneController : MonoBehaviour {
    public const string GUI_PATH = "GuiPrefab/Panel_UseContinuedRune";

    public UISprite runeIcon;
    public GameObject runeBg;
    public GameObject changeEffect;
    public GameObject moveEffect;

    private RuneInfo mInfo;

    private bool isMove;

    public static UseContinuedRuneController Create(RuneInfo info)
    {
        GameObject panelObject = Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);
        NGUIUtility.SetParent(panelObject, UIManager.GetInstance().GetUIAnchor());

        UseContinuedRuneController res = panelObject.GetComponent<UseContinuedRuneController>();

        res.mInfo = info;
        res.Init();

        return res;
    }

    void Init(){
        changeEffect.SetActive (false);
        moveEffect.SetActive (false);
        runeBg.SetActive (false);
        runeIcon.spriteName = mInfo.config.id + "";
        runeIcon.MakePixelPerfect();
        // This near-zero scale keeps the icon effectively invisible until MoveToTop sets it to
        // 0.8.
        runeIcon.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        StartCoroutine (MoveToTop());
    }

    IEnumerator MoveToTop () {;
        MainUIController.RuneObj runeObj;
        // The loop has no time limit: if no entry for the effect type appears, the coroutine keeps
        // waiting and the panel stays open.
        while(true){
            if (MainUIController.instance.GetRuntTypeSet().ContainsKey(mInfo.config.effectType)){
                runeObj = MainUIController.instance.GetRuntTypeSet()[mInfo.config.effectType];
                runeObj.SetVisible (false);
                break;
            }
            yield return 1;
        }
            
        yield return new WaitForSeconds (0.1f);
        changeEffect.SetActive (true);
        runeIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        yield return new WaitForSeconds (1f);
        runeIcon.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
        runeBg.SetActive (true);
        moveEffect.SetActive (true);

        // runeObj always holds a value here, because the loop above exits only through the branch
        // that assigns it.
        moveAnim(runeObj.gameObj.transform.position);
    }

    void moveAnim(Vector3 target){
        // Ensures the tween and its completion callback run once per panel.
        if (isMove == false) {
            isMove = true;

            moveEffect.SetActive (true);

            // DOMove works in world space, which matches the world position passed in from the
            // main UI entry.
            transform.DOMove (target, 1f).OnComplete (() => {
                MainUIController.instance.GetRuntTypeSet()[mInfo.config.effectType].SetVisible(true);
                gameObject.GetComponent<UIComponent> ().End ();
            });
        }
    }
}
