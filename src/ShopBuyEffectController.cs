/*
 * Spawns a reward popup for a bought item under the UI anchor. It fills the popup, plays a reward
 * sound, then flies the item upward in two chained tweens before ending the panel. Create loads
 * and parents the prefab, then calls Init, and Awake keeps the newest instance in the static
 * field.
 */
using UnityEngine;

public class ShopBuyEffectController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Panel_ShopBuyEffect";
    public static ShopBuyEffectController instance;
    public KnapsackItemController rewardItem;

    public static ShopBuyEffectController Create(KnapsackItem item)
    {
        GameObject prefab = Resources.Load(PREFAB_PATH) as GameObject;

        GameObject instance = Instantiate(prefab) as GameObject;

        instance.SetParent(UIManager.GetInstance().GetUIAnchor());

        var bagEffectController = instance.GetComponent<ShopBuyEffectController>();
        bagEffectController.Init(item);
        return bagEffectController;
    }

    void Awake()
    {
        instance = this;
    }

    public void Init(KnapsackItem item)
    {
        rewardItem.Refresh(item, 0, false, KnapsackItemController.NumMod.None);
        // The colour index is the tens digit of type divided by 100: type 1302 gives 13, and 13 %
        // 10 = 3.
        rewardItem.SetNameCorlor(GlobalColor.GetEquipColor((int)item.type / 100 % 10));
        Audio2DManager.instance.PlaySound(Resources.Load<AudioClip>("Audio/sound_effect/sound_reward"));
        // The item rises to y 66.3 over two seconds, then to y 260 over one second; only then does
        // Close end the panel.
        LeanTween.moveLocal(rewardItem.gameObject, new Vector3(0.0f, 66.3f, 0.0f), 2.0f).onComplete = () =>
           {
               LeanTween.moveLocal(rewardItem.gameObject, new Vector3(0.0f, 260.0f, 0.0f), 1.0f).onComplete = () =>
                {
                    this.Close();
                };
           };
    }

    private void Close()
    {
        GetComponent<UIComponent>().End();
    }
}
