/*
 * Shows the whirlwind panel for three seconds. Create instantiates the prefab and calls Init,
 * which starts a coroutine that waits three seconds and then ends the panel through its
 * UIComponent.
 */
using System.Collections;
using UnityEngine;

public class UseWhirlwindController : MonoBehaviour {
    public const string GUI_PATH = "GuiPrefab/Panel_UseWhirlwind";

    public static UseWhirlwindController Create()
    {
        GameObject panelObject = Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);

        UseWhirlwindController res = panelObject.GetComponent<UseWhirlwindController>();

        res.Init();

        return res;
    }

    void Init(){
        StartCoroutine (DelayClose());
    }

    IEnumerator DelayClose(){
        yield return new WaitForSeconds (3);
        gameObject.GetComponent<UIComponent> ().End ();
    }
}
