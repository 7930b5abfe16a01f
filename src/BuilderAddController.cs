/*
 * Shows the buy-a-builder panel. Create loads the prefab from Resources, and Init fills the
 * localized texts, works out the price from the configured cost list and any builder discount
 * activity, and wires the two buttons. The buy button hands that price to the MainUIController,
 * and the close button ends the panel through its UIComponent.
 */
using UnityEngine;

public class BuilderAddController : MonoBehaviour
{
    public const string OBJ_PATH = "GuiPrefab/Panel_AddBuilder";

    public UILabel title;
    public UILabel message;
    public UILabel useNum;
    public GameObject bugBuilderBtn;
    public GameObject close;

    MainUIController control;
    public UILabel costLabel;

    /// <summary>
    /// This is the price sent on purchase. Init sets it to either the discounted price or the plain
    /// list price.
    /// </summary>
    int costNum=0;
    public UILabel originPrice;
    public static BuilderAddController Create(MainUIController control)
    {
        GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load(OBJ_PATH));
        BuilderAddController script = obj.GetComponent<BuilderAddController>();

        script.Init(control);
        return script;
    }

    //init gui button,etc
    void Init(MainUIController _control)
    {
        control = _control;
        title.text = LanguageManager.GetInstance().GetText("buy_build_worker");
        costLabel.text = LanguageManager.GetInstance().GetText("buy_item_info");
        message.text = LanguageManager.GetInstance().GetText("buy_build_worker_content");

        int count = PlayerInfo.GetInstance().GetBuilderCount();
        int listCount= GlobalConfig.GetInstance().refreshBuyBuilderCost.Count;
        int num;
        // The current builder count picks entry count-1 of the cost list, and counts past the end
        // of the list reuse the last entry. With three costs, a count of 2 reads index 1 and a
        // count of 5 reads index 2.
        if (count <= listCount)
        {
            num = GlobalConfig.GetInstance().refreshBuyBuilderCost[count - 1];
        }
        else
        {
            num = GlobalConfig.GetInstance().refreshBuyBuilderCost[listCount - 1];
        }

        if (ActivityManager.GetInstance().ContainActivity(ActivityEffectType.BuilderDiscount))
        {
            float costFator = ActivityManager.GetInstance().GetEffect(ActivityEffectType.BuilderDiscount).effectValue;
            // With a list price of 10 and a factor of 0.33, the product 3.3 becomes a cost of 4,
            // while the old price line still shows 10.
            costNum = Mathf.CeilToInt(num * costFator);    //向上取放
            useNum.text = costNum.ToString();

            originPrice.text = LanguageManager.GetInstance().GetText("promote_shop_old_price") + num;
            originPrice.gameObject.SetActive(true);
        }
        else
        {
           
            originPrice.gameObject.SetActive(false);
            useNum.text = num.ToString();
            costNum = num;
        }


        UIEventListener.Get(bugBuilderBtn).onClick = OnBugBuilder;
        UIEventListener.Get(close).onClick = OnEnd;
    }

    void OnBugBuilder(GameObject go)
    {
        control.OnBuyBuildWorker(gameObject,costNum);
    }

    void OnEnd(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

}
