/*
 * Shows a box-level popup that plays its appear effect, waits one second, then flies to the main
 * UI's buff reward box. When it lands, it refreshes that reward display and ends itself. Create
 * loads and instantiates the prefab, then calls Init, which starts the delayed-move coroutine.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BuffBoxPanelController : MonoBehaviour
{
    public const string GUI_PATH = "GuiPrefab/SpecialPatient/Panel_AddBuffBox";
    public GameObject appearEffect;
    public GameObject moveEffect;
    public UILabel boxLevel;

    public static BuffBoxPanelController Create(int level)
    {
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(GUI_PATH));
        BuffBoxPanelController ctrl = obj.GetComponent<BuffBoxPanelController>();
        ctrl.Init(level);
        return ctrl;
    }

    private void Init(int level)
    {
        appearEffect.SetActive(true);
        boxLevel.text = level + "";
        StartCoroutine(_DelayMove());
    }

    private IEnumerator _DelayMove()
    {
        yield return new WaitForSeconds(1f);
        moveEffect.SetActive(true);
        // The target is the reward box's world position as read when the coroutine resumes; the
        // refresh and End run only after the one-second tween completes.
        transform.DOMove(MainUIController.instance.buffRewardBox.transform.position, 1f).OnComplete(() =>
        {
            MainUIController.instance.RefreshBuffReward();
            GetComponent<UIComponent>().End();
        });
    }
}
