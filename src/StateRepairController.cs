/*
 * Shows a repair confirmation that counts broken tree and warm buildings, totals their repair
 * cost, and on confirm pays in coins and sends all repairs. Init fills two RepairItem rows from
 * StateManager's repair list. The confirm button, wired in Start, checks coins through
 * KnapsackManager. In the callback it sends the list, disables the button and plays both rows for
 * three seconds before ending the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateRepairController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/Panel_RepairConfirm";

    public UILabel Title;
    public UILabel confirmBtnLab;
    public UILabel costNum;
    public GameObject Template;
    public UIGrid itemGrid;

    public GameObject confirmBtn;

    /// <summary>
    /// Index 0 holds the tree row and index 1 the warm row.
    /// </summary>
    private GameObject[] diss = new GameObject[2];
    private List<ServerBuildingInfo> repairList = new List<ServerBuildingInfo>();
    private int costMoney = 0;

    public static StateRepairController Create()
    {
        GameObject obj = Instantiate(Resources.Load(OBJ_PATH) as GameObject);
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        StateRepairController script = obj.GetComponent<StateRepairController>();
        script.Init();

        return script;
    }

    /// <summary>
    /// Start runs after Create has already called Init, so the button is wired once the cost is
    /// known.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(confirmBtn).onClick = OnOneKeyRepair;
    }

    public void Init()
    {

        Title.text = LanguageManager.GetInstance().GetText("repair_title");
        confirmBtnLab.text = LanguageManager.GetInstance().GetText("dialog_button_enter");
        repairList = StateManager.GetInstance().GetFixBuild();
        int waterCount = 0;
        int heatCount = 0;
        // Only tree and warm buildings add to the counts and the cost. With two tree buildings at
        // 50 and one warm at 30, the counts are 2 and 1 and the cost is 130. The full list,
        // whatever its types, is what gets sent.
        for (int i = 0; i < repairList.Count; i++)
        {
            if (repairList[i].config.bulidType == (int)BuildType.TreeBuild)
            {
                waterCount ++;
                costMoney += repairList[i].config.serviceValue;
            }
            else if(repairList[i].config.bulidType == (int)BuildType.WarmBuild)
            {
                heatCount ++;
                costMoney += repairList[i].config.serviceValue;
            }
        }

        for (int i = 0; i < 2; i++)
        {
            diss[i] = GameObject.Instantiate(Template,itemGrid.transform) as GameObject;
            if (i == 0)
            {
                // A row with a zero count is still created and refreshed, but it is hidden.
                diss[i].SetActive(waterCount != 0);
                diss[i].GetComponent<RepairItem>().Refresh((int)BuildType.TreeBuild,waterCount);
            }else
            if (i == 1)
            {
                diss[i].SetActive(heatCount != 0);
                diss[i].GetComponent<RepairItem>().Refresh((int)BuildType.WarmBuild , heatCount);
            }

        }
        

        costNum.text = costMoney.ToString();

        itemGrid.Reposition();

    }

    void OnOneKeyRepair(GameObject go)
    {
        // The coin check is built from costMoney, and the repair steps run only inside the
        // callback given to IsItemEnough.
        KnapsackManager.GetInstance().IsItemEnough(new KnapsackItem(KnapsackType.Coin, costMoney), true, (ob) =>
        {
            StartCoroutine(waitTime());
            StateManager.GetInstance().SendAllRepair(repairList);
            // Disabling the collider stops a second tap from sending the repairs again.
            confirmBtn.GetComponent<BoxCollider>().enabled = false;
        });
    }

    /// <summary>
    /// Plays every row, hidden ones too, then waits 3s so the animation can be seen before the
    /// panel ends.
    /// </summary>
    IEnumerator waitTime()
    {
        for (int i = 0; i < diss.Length; i++)
        {
            diss[i].GetComponent<RepairItem>().Play();
        }
        yield return new WaitForSeconds(3f);
        gameObject.GetComponent<UIComponent>().End();


    }
}
