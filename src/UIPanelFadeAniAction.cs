/*
 * Fades a UIPanel or UIWidget between alpha 0 and 1 with DOTween, fading out when isRevert is set.
 * OnPanelStart applies the starting alpha ahead of time, and ExecuteImpl starts the tween and
 * waits out finishTime.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class UIPanelFadeAniAction : UIAniAction
{
	public UIPanel panel;
	public UIWidget widget;
	public bool isRevert = false;


	public static UIPanelFadeAniAction Add(GameObject holder, bool isRevert)
	{
		UIPanelFadeAniAction ani = holder.AddComponent<UIPanelFadeAniAction>();
		ani.isRevert = isRevert;
		// 0.31 seconds, which is also how long ExecuteImpl waits.
		ani.finishTime = 0.31f;
		return ani;
	}

	public override void OnPanelStart()
	{
		FindPanelOrWidget();
		float startAlpha = isRevert ? 1 : 0;
		if (panel != null)
		{
			panel.alpha = startAlpha;
		}
		else if (widget != null)
		{
			widget.alpha = startAlpha;
		}
	}

	public override IEnumerator ExecuteImpl()
	{
		FindPanelOrWidget();
		float startAlpha = isRevert ? 1 : 0;
		float finalAlpha = isRevert ? 0 : 1;
		if (panel != null)
		{
			panel.alpha = startAlpha;
			DOTween.To(() => {
			    return panel.alpha;
			}, (float r) =>{
			    panel.alpha = r;
			}, finalAlpha, finishTime);
		}
		else if (widget != null)
		{
			widget.alpha = startAlpha;
			DOTween.To(() => {
			    return widget.alpha;
			}, (float r) =>{
			    widget.alpha = r;
			}, finalAlpha, finishTime);
		}

		yield return new WaitForSeconds(finishTime);
	}

	private void FindPanelOrWidget()
	{
		// Searches only when neither is assigned: a UIPanel first, then a UIWidget, and adds a
		// UIWidget when the object has neither.
		if (panel == null && widget == null)
		{
			panel = GetComponent<UIPanel>();
			if (panel == null)
			{
				widget = GetComponent<UIWidget>();
			}

			if (panel == null && widget == null)
			{
				widget = gameObject.AddComponent<UIWidget>();
			}
		}
	}
}
