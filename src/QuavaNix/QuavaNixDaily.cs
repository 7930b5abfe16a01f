/*
 * Runs the daily-task building. It shows a highlight effect when a daily reward is complete but
 * not yet received, and opens the daily panel on click unless the player is visiting a friend.
 * Start hides the effect, subscribes to "overview_complete", and checks once right away. Each
 * check waits one frame before reading DailyManager. OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.EventSystems;

namespace QuavaNix
{
	public class QuavaNixDaily : MonoBehaviour
		, EventInterface
	{
		public GameObject mEffect;

		private bool clickProtect;

		private void Start()
		{
			mEffect.SetActive(false);

			// Removing first keeps the handler from being registered twice.
			EventNotificationCenter.GetInstance().RemoveListener("overview_complete", OnComplete);
			EventNotificationCenter.GetInstance().AddListener("overview_complete", OnComplete);

			OnComplete();
		}

		private void OnDestroy()
		{
			EventNotificationCenter.GetInstance().RemoveListener("overview_complete", OnComplete);
		}

		private void OnComplete()
		{
			StartCoroutine(NextFrame());
		}

		IEnumerator NextFrame()
		{
			// Yielding 1 waits one frame before the task data is read.
			yield return 1;

			// True if any of the overall daily info or the cure, money or visitor tasks is
			// complete but not yet received, checked in that order. For example, if overall and
			// cure are received but money is complete and not received, the result is true.
			bool hasEffect = !DailyManager.GetInstance().mDailyTaskInfo.mCompelete || DailyManager.GetInstance().mDailyTaskInfo.mHasRecv 
											? (!DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.cure].mCompelete || DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.cure].mHasRecv
													? (!DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.money].mCompelete || DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.money].mHasRecv
														? (DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.visitor].mCompelete && !DailyManager.GetInstance().mDailyTaskInfo.mTaskInfos[DailyType.visitor].mHasRecv)
														: true)
													: true)
											: true;

			int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.DayLine).openLevel_;
			// Below the DayLine building's open level, the effect keeps its current state, which
			// is hidden after Start.
			if (PlayerInfo.GetInstance().GetLevel() < openLevel)
				yield break;

			mEffect.SetActive(hasEffect);
		}

		public void OnEventClick(GameObject obj)
		{
			ClickAnim();

			// The bounce and sound still play while visiting, but the panel does not open.
			if (FriendManager.instance.IsVisiting())
				return;

			DailyPanelController.Create();
		}
		public void OnEventUp(PointerEventData eventData)
		{
		}
		public void OnEventDown(PointerEventData eventData)
		{
		}

		public virtual void ClickAnim()
		{
			if (clickProtect)
				return;

			clickProtect = true;
			Audio2DManager.instance.PlaySound("click_build");
			// Scales to 1.1 and back once (ping-pong, one loop), about 0.2 s. A click during it
			// skips the sound and tween.
			LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.1f).setLoopPingPong(1).setOnComplete(() =>
			{
				clickProtect = false;
			});
		}

		public void OnEventBeginDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
		}
		public void OnEventDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventDrag(eventData);
		}
		public void OnEventEndDrag(PointerEventData eventData)
		{
			QuavaNixObjManager.instance.OnEventEndDrag(eventData);
		}
	}
}
