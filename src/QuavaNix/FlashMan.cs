/*
 * A clerk with a one-shot flash effect. PlayFlash starts the effect and records its length, and
 * UpdateOperate adds frame time until that length is reached, then hides the effect and resets the
 * counter.
 */
using System;
using UnityEngine;

namespace QuavaNix
{
	public class FlashMan : QuavaNixClerk
	{
		public Anim2DController flashEffect;
		bool _isNeedFlashCount;
		float _flashCounter;
		float _flashTime;

		public FlashMan ()
		{
		}

		protected override void InitMainAI ()
		{
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.EliteClerk, QuavaNixClerk> (this);

		}

		protected override void UpdateOperate ()
		{
			base.UpdateOperate ();
			if (_isNeedFlashCount) {
				_flashCounter += Time.deltaTime;
				if (_flashCounter >= _flashTime) {
					_isNeedFlashCount = false;
					_flashCounter = 0;
					flashEffect.ChangeState (Anim2DState.Hide);
				}
			}
		}

		public override ClerkInfo InitMyInfo (JsonValue json)
		{
			data = new FlashManInfo (json);
			data.BindClerk (this);
			return data;
		}

		public void PlayFlash ()
		{
			flashEffect.ChangeState (Anim2DState.Action);
			_isNeedFlashCount = true;
			// The length is frames times frame time. For example, 10 frames at 0.1 s gives a 1 s
			// flash.
			_flashTime = flashEffect.GetAnimData (Anim2DState.Action).frameImage.Count * flashEffect.GetAnimData (Anim2DState.Action).frameTime;
			_flashCounter = 0;
        }
	}
}
