/*
 * Runs a clickable helicopter that opens challenge mode on click, except while visiting a friend.
 * SetHidePos focuses the view on it and parks it high above its landing spot, at y 1026, in the
 * Action state. PlayLandAnim then flies it down to y 250.8 over 2 s and switches it to Stay.
 * ResetHelicopterAction puts it straight at the landing spot but leaves it in Action.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;

namespace QuavaNix
{
	public class Helicopter : QuavaNixClickableObj
	{
		private bool canClick;
		private Multi2DAnimController mAnimCtr;

		public static Helicopter instance
		{
			get;
			private set;
		}

		protected override void OnBehaviorStart()
		{
			base.OnBehaviorStart();

			instance = this;

			canClick = true;
			mAnimCtr = gameObject.GetComponent<Multi2DAnimController>();
		}

		public override void OnEventClick(GameObject obj)
		{
			if (canClick)
			{
				ClickAnim();
				if (!FriendManager.instance.IsVisiting())
					ChallengeModeMainControl.Create();
			}
		}

		public void SetHidePos()
		{
			QuavaNixObjManager.instance.FocusObj(QuavaNixObjManager.instance.assistObj_Helicopter);
			gameObject.transform.localPosition = new Vector3(1447.2f, 1026.0f);
			mAnimCtr.ChangeState(Anim2DState.Action);
		}

		public void PlayLandAnim(SystemDelegate.VoidDelegate landComplete = null)
		{
			// Clicks stay blocked until the landing tween completes, because OnEventClick checks
			// this flag before doing anything.
			canClick = false;
			transform.DOLocalMove(new Vector3(1447.2f, 250.8f, 0.0f),2.0f)
					.SetEase(Ease.OutCubic)
					.OnComplete(() =>
					{
						canClick = true;
						mAnimCtr.ChangeState(Anim2DState.Stay);

						if (landComplete != null)
							landComplete();
					});
		}

		public void ResetHelicopterAction()
		{
			gameObject.transform.localPosition = new Vector3(1447.2f, 250.8f, 0.0f);
			mAnimCtr.ChangeState(Anim2DState.Action);
		}
	}
}
