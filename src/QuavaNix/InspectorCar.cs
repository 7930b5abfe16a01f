/*
 * Drives the single inspector car on the map. Create spawns it unless one already exists.
 * OnBehaviorStart registers the instance, focuses the view, and starts the entry tweens. These
 * move minomexPos to x 46, tilt the car briefly, then ease it to (60, -16) and set _isPrepare. The
 * next UpdateOperate consumes that flag once to create the carpet and the inspector. Leave, which
 * InspectorCarpet calls after its timer, slides the car out to x 135 and destroys it, and
 * OnBehaviorDestroy then clears the instance.
 */
using UnityEngine;
using DG.Tweening;

namespace QuavaNix
{
	public class InspectorCar : QuavaNixClickableObj
	{
		public Anim2DController carpet;

		public static InspectorCar instance;

		private bool _isPrepare;

		private bool _isCheat;

		public static void Create(bool isCheat = false)
		{
			if (instance != null)
				return;

			QuavaNixObj _inspectorCar = QuavaNixUtility.CreateObj("Others/InspectorCar", QuavaNixObjManager.instance.objTopParent, new Vector2(-13.0f, -22.6f));
			// Fixes the car's draw order among objTopParent's children: index 2 places it after
			// the first two.
			_inspectorCar.transform.SetSiblingIndex(2);
			(_inspectorCar as InspectorCar)._isCheat = isCheat;
		}

		/// <summary>
		/// 离开地图
		/// </summary>
		public void Leave()
		{
			_LeaveAnim();
		}

		protected override void OnBehaviorStart()
		{
			base.OnBehaviorStart();

			instance = this;

			QuavaNixObjManager.instance.FocusObj(QuavaNixUtility.GetObjLocalPos(new Vector2(60.0f, -16.0f)) + (Vector2)QuavaNixObjManager.instance.objTopParent.localPosition);
			_OutAnim();
		}
		protected override void UpdateOperate()
		{
			base.UpdateOperate();

			// The tween callback only raises a flag, so creation happens in the update loop, and
			// clearing the flag makes the carpet and inspector appear once.
			if (_isPrepare)
			{
				InspectorCarpet.Create();
				Inspector.CreateInspector(_isCheat);
				_isPrepare = false;
			}
		}
		protected override void OnBehaviorDestroy()
		{
			base.OnBehaviorDestroy();

			instance = null;
		}
		private void _OutAnim()
		{
			// Only x changes on this first leg; y stays at its current value.
			DOTween.To(()=> minomexPos, r=> minomexPos = r, new Vector2(46.0f, minomexPos.y), 2.0f)
				.SetEase(Ease.Linear)
				.OnComplete(() =>
				{
					//轻微摇晃
					transform.DOLocalRotateQuaternion(Quaternion.Euler(0.0f, 0.0f, 8.0f), 0.2f)
						.SetEase(Ease.Linear)
						.OnComplete(()=>
						{
							transform.DOLocalRotateQuaternion(Quaternion.Euler(0.0f, 0.0f, 0.0f), 1.0f)
								.SetEase(Ease.Linear);
						});

					// 移动到正常地图位置
					DOTween.To(()=> minomexPos, r=> minomexPos = r, new Vector2(60.0f, -16.0f), 2.0f)
						.SetEase(Ease.OutCubic)
						.OnComplete(()=>
						{
							_isPrepare = true;
						});
				});
		}

		private void _LeaveAnim()
		{
			// InCubic starts slowly and speeds up toward x 135 over 3 s, and the car is destroyed
			// only when the tween completes.
			DOTween.To(()=> minomexPos, r=> minomexPos = r, new Vector2(135.0f, minomexPos.y), 3.0f)
				.SetEase(Ease.InCubic)
				.OnComplete(()=>
				{
					Destroy(gameObject);
				});
		}
	}
}
