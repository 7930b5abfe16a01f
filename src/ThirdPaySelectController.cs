using UnityEngine;

public class ThirdPaySelectController : MonoBehaviour
{
    private const string GUI_PATH = "GuiPrefab/Shop/Panel_ThirdPaySelect";

    public UILabel titleLabel;
    public UIGrid grid;
    public GameObject preItem;

    public static ThirdPaySelectController Create(CashGoodsInfo goodsInfo, bool isDirectPayment, bool isThirdPay = false)
    {
        var prefab = Resources.Load(GUI_PATH) as GameObject;
        var instance = Object.Instantiate(prefab) as GameObject;
        instance.SetParent(UIManager.GetInstance().GetUIAnchor());
        var thirdSelectController = instance.GetComponent<ThirdPaySelectController>();
        thirdSelectController.Init(goodsInfo, isDirectPayment, isThirdPay);
        return thirdSelectController;
    }

    private void Init(CashGoodsInfo goodsInfo,bool isDirectPayment, bool isThirdPay = false)
    {
        titleLabel.text = LanguageManager.GetInstance().GetText("pay_Type_choose");
        if (!isThirdPay)
        {
            string name = string.Empty;
#if UNITY_ANDROID
            name = LanguageManager.GetInstance().GetText("google_pay_name");
#else
        name = LanguageManager.GetInstance().GetText("ios_pay_name");
#endif
            var google = NGUITools.AddChild(grid.gameObject, preItem);
            google.gameObject.SetActive(true);
            google.GetComponent<ThirdPaySelectItem>().Init(name,ThirdPayType.purchase, goodsInfo,isDirectPayment,this);
        }

        JsonValue array = JsonUtility.ToObjectFromJS(LanguageManager.GetInstance().GetText("third_pay_array_content"));
        for (int i = 0; i < array.GetLength(); ++i)
        {
            string name = array.Get(i).Get("name").GetString();
            int type = array.Get(i).Get("type").GetInt();
            int promotion = array.Get(i).Get("promotion").GetInt();
            JsonValue images = array.Get(i).Get("images");
            if(promotion <= 0 && !isThirdPay)
                continue;
            var item = NGUITools.AddChild(grid.gameObject, preItem);
            item.gameObject.SetActive(true);
            item.GetComponent<ThirdPaySelectItem>().Init(name, (ThirdPayType)type, goodsInfo, isDirectPayment, this, images);
        }

        grid.Reposition();
    }
}
