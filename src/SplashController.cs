/*
 * Shows a splash panel built from a Resources prefab and, only on domestic platforms, fades it in
 * and then out with NGUI alpha tweens.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 开场展示
/// </summary>
public class SplashController : MonoBehaviour
{
    private const string GUI_PATH = "Prefab/SplashPanel";

    /// <summary>
    /// 使用默认创建规则创建开场画面，规则在资源Prefab中
    /// </summary>
    public static SplashController Create()
    {
        // The prefab at GUI_PATH must carry a SplashController, since that component of the new
        // instance is returned as is.
        var prefab = GameObject.Instantiate(Resources.Load(GUI_PATH)) as GameObject;
        var controller = prefab.GetComponent<SplashController>();
        return controller;
    }


    //开始动画
    void Start()
    {
        if (GamePlatform.GetInstance().IsDomesticPlayform())
        {
            StartCoroutine(Anim());
        }
    }
    IEnumerator Anim()
    {
        gameObject.GetComponent<UIPanel>().alpha = 0;
        // Fades to full alpha over one second, following the game time scale; the two-second wait
        // counts from the start of this fade, then a one-second fade back to zero begins.
        TweenAlpha.Begin(gameObject, 1, 1, 0).ignoreTimeScale = false;
        yield return new WaitForSeconds(2);
        TweenAlpha.Begin(gameObject, 1, 0, 0);
    }

    void Update()
    {
    }



}
