/*
 * Runs each action in players in turn, waiting for each; OnPanelStart forwards only to the first,
 * so players needs an entry.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class UISequenceAniAction : UIAniAction
{
	public UIAniAction[] players = new UIAniAction[0];

	public override void OnPanelStart()
	{
		players[0].OnPanelStart();
	}

	public override IEnumerator ExecuteImpl()
	{
		foreach (UIAniAction ani in players)
		{
			yield return StartCoroutine(ani.Execute());
		}
	}
}
