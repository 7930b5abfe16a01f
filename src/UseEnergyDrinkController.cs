/*
 * Plays the energy-drink effect on staff. Init gets the Person objects from QuavaNixDataManager
 * and calls PlayEnergyEffect on each one whose identity is Clerk. It then starts a coroutine that
 * ends the panel after 2.5 seconds. A null list skips the effect, but the close is still
 * scheduled.
 */
using DG.Tweening;
using QuavaNix;
using System.Collections;
using UnityEngine;

public class UseEnergyDrinkController : MonoBehaviour {
    public const string GUI_PATH = "GuiPrefab/Panel_UseEnergyDrink";

    public static UseEnergyDrinkController Create()
    {
        GameObject panelObject = Object.Instantiate(Resources.Load(GUI_PATH) as GameObject);
        NGUIUtility.SetParent(panelObject, UIManager.GetInstance().GetUIAnchor());

        UseEnergyDrinkController res = panelObject.GetComponent<UseEnergyDrinkController>();

        res.Init();

        return res;
    }

    void Init(){
        System.Collections.Generic.List<QuavaNixObj> mapDataSet = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person);
        if (mapDataSet != null){
            // The foreach casts each QuavaNixObj to QuavaNixCreature, so any other object type in
            // the Person list throws here.
            foreach (QuavaNixCreature mapData in mapDataSet){
                // Only Clerk identities are cast to QuavaNixClerk, so other creatures in the list
                // are left untouched.
                if (mapData.identity == QuavaNixClerk.Identity.Clerk){
                    ((QuavaNixClerk)mapData).PlayEnergyEffect();
                }
            }
        }
        StartCoroutine (DelayClose());
    }

    IEnumerator DelayClose(){
        yield return new WaitForSeconds (2.5f);

        gameObject.GetComponent<UIComponent> ().End ();
    }
}
