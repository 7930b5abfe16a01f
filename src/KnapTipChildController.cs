/*
 * Builds a small item tip panel from a prefab and fills its grid with item cells cloned from
 * mChild. Each Create overload instantiates the prefab, parents it, and runs the shared Init
 * before a content-specific Init, so sorting order and naming are set before any cells are added.
 * The reward variant lists gained items, then cost items, and plays TipOpenAnim. The single-item
 * variant shows one gain or cost cell and plays KnapTipAnim.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnapTipChildController : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Tip/KnapWeakTip";

    public GameObject mChild;
    public UIGrid mParent;


    /// <summary>
    /// Builds a tip for a whole reward, with gained and spent items, and returns the controller on
    /// the new object.
    /// </summary>
    public static KnapTipChildController Create(GameObject parent, RewardInfo reward)
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, parent);
        KnapTipChildController script = obj.GetComponent<KnapTipChildController>();
        script.Init();
        script.Init(reward);
        return script;
    }

    /// <summary>
    /// Builds a tip for a single item; isAdd picks whether it is shown as gained or as spent.
    /// </summary>
    public static KnapTipChildController Create(GameObject parent, KnapsackItem item, bool isAdd)
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, parent);
        KnapTipChildController script = obj.GetComponent<KnapTipChildController>();
        script.Init();
        script.Init(item, isAdd);
        return script;
    }

    /// <summary>
    /// Puts the panel at sorting order 10 and names the object after its parent's child count,
    /// which already counts this tip once it is parented.
    /// </summary>
    private void Init()
    {
        GetComponent<UIPanel>().sortingOrder = 10;
        gameObject.name = transform.parent.childCount + string.Empty;
    }
    
    private KnapTipChildController Init(RewardInfo reward)
    {
        List<KnapsackItem> reward_list = null;
        List<KnapsackItem> cost_list = null;
        cost_list = reward.GetCostItems();
        reward_list = reward.GetItems();
        // Gained items go into the grid first, then cost items, each in list order; all cells are
        // added before a single Reposition lays them out.
        for (int i = 0; i < reward_list.Count; i++)
        {
            KnapsackItem item = reward_list[i];
            GameObject add_sub_item = NGUITools.AddChild(mParent.gameObject, mChild);
            KnapsackItemController script = add_sub_item.GetComponent<KnapsackItemController>();
            script.Refresh(item);
        }
        for (int i = 0; i < cost_list.Count; i++)
        {
            KnapsackItem item = cost_list[i];
            GameObject add_sub_item = NGUITools.AddChild(mParent.gameObject, mChild);
            KnapsackItemController script = add_sub_item.GetComponent<KnapsackItemController>();
            script.RefreshCost(item);
        }


        // Reposition runs only after every cell exists, so the layout covers the full list.
        mParent.Reposition();
        TipOpenAnim anim = transform.GetComponent<TipOpenAnim>();
        anim.OnPanelStart();
        return this;
    }


    private void Init(KnapsackItem item, bool isAdd)
    {
        // Only one cell is added here; both refresh calls get 0 and true, and only the gain or
        // cost form differs.
        GameObject add_sub_item = NGUITools.AddChild(mParent.gameObject, mChild);
        KnapsackItemController script = add_sub_item.GetComponent<KnapsackItemController>();
        if (isAdd)
        {
            script.RefreshAdd(item, 0, true);
        }
        else
        {
            script.RefreshCost(item, 0, true);
        }
        mParent.Reposition();
        // This variant starts KnapTipAnim, while the reward variant starts TipOpenAnim.
        KnapTipAnim anim = transform.GetComponent<KnapTipAnim>();
        anim.OnPanelStart();

    }


}
