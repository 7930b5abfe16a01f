/*
 * A keyboard-driven death figure that walks the grid and kills nearby patients. The left-shift
 * command raises speed to 10, and every move sets it back to 5. J freezes movement and plays an
 * attack animation; FixedUpdate strikes once that animation's measured length has passed. The
 * strike marks each eligible patient in a 3×3 block in front of the figure as dead. The figure's
 * facing is stored as the last digit of the animation state, which links movement, the attack
 * animation and direction.
 */
using UnityEngine;
using UnityEngine.UI;
using BehaviorTree;


namespace QuavaNix
{
	public class ControllableDeath : QuavaNixMovableObj
	{
		Anim2DController _animCtrl;
		public Anim2DController animCtrl { 
			get {
				if (_animCtrl == null) {
					_animCtrl = GetComponentInChildren<Anim2DController> ();
				}
				return _animCtrl;
			}
			protected set { _animCtrl = value; } }

		public ControllableDeath ()
		{				
		}

		private float _activateTime;
		float _timeCounter;
		private float _speed = 5;

		public override float speed {
			get {
				return _speed;
			}
		}

		protected override void InitController ()
		{
			base.InitController ();


			NewGroup ();
			AddCommand (KeyCode.LeftShift, _SpeedUp);
			NewGroup ();
			AddCommand (KeyCode.J, _Dieeeee);
		}
		protected override void WhenAwake ()
		{
			base.WhenAwake ();
			isAutoResetDepth = true;
			isFixPos = false;
			// posRecorderState is static, so enabling it here affects every patient and not just
			// this object.
			QuavaNixPatient.posRecorderState = true;
			depthParent = GetComponentInParent<ObjParentInterface> ();
		}
		protected override void OnMove (Vector2 moveUnit)
		{
			base.OnMove (moveUnit);

			if (!banMove) {
				Anim2DState state = _CheckDirection (moveUnit);
				if (state == Anim2DState.None) {
					// With no movement, the current facing is kept: 1000 plus the state's last
					// digit, so a state ending in 3 gives 1003.
					state = (Anim2DState)((int)1000 + (int)(animCtrl.currentState) % 10);
				}
				animCtrl.ChangeState (state);
			

				// If the current cell or the next cell in the facing direction cannot be passed,
				// the move is undone by subtracting moveUnit.
				if (!depthParent.IsCanThrough (gridPos) || !depthParent.IsCanThrough (gridPos + QuavaNixUtility.GetDirectionVector(_GetCurrentDirection ()))) {
					minomexPos -= moveUnit;
				}
			}
			// Speed is reset after each move, so the shift boost lasts only until the next move
			// ends.
			_speed = 5;
		}

		/// <summary>
		/// The attack phase reuses banMove: _Dieeeee sets it, and FixedUpdate clears it after the
		/// strike.
		/// </summary>
		bool _isAttack {
			get {
				return banMove;
			}
		}

		void FixedUpdate ()
		{
			if (_isAttack) {
				_timeCounter += Time.deltaTime;
				// Clearing banMove right after _Attack ends the phase, so each J press strikes
				// only once.
				if (_timeCounter > _activateTime) {
					_Attack ();
					banMove = false;
				}
			}
		}

		private void _Dieeeee ()
		{
			banMove = true;
			_PlayAnim ();
		}

		private void _SpeedUp ()
		{
			_speed = 10f;
		}

		void _Attack ()
		{
			// pos is the cell in front of the figure. The nine checks cover that cell and its
			// eight neighbours, a 3×3 block.
			Vector2i pos = gridPos + QuavaNixUtility.GetDirectionVector (_GetCurrentDirection ());

			_CheckDie (pos);
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.Up));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.Down));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.Left));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.Right));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.UpRight));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.UpLeft));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.DownLeft));
			_CheckDie (pos + QuavaNixUtility.GetDirectionVector (DirectionType.DownRight));

		}
		void _CheckDie (Vector2i pos)
		{
			QuavaNixObj obj = QuavaNixDataManager.instance.GetObjFromPosRecorder (pos);
			if (obj == null || !(obj is QuavaNixPatient)) {
				return;
			}
			QuavaNixPatient patient = (QuavaNixPatient)obj;
			// Skips patients that lack data, AI or health info, patients already dead, and
			// patients that already have a follower set.
			if ((patient).data == null || patient.mainAI == null || patient.data.healthInfo == null || (patient.data.healthInfo != null && patient.data.healthInfo.currentState == QuavaNixObjState.Dead || patient.myFollower != null)) {

				return;
			}

			VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveAPatientFromWaitlist (patient);
			patient.data.healthInfo.RegisterDieReason (HealthInfo.DieReason.Death);
			patient.data.healthInfo.UpdateState (QuavaNixObjState.Dead);
		}

		void _PlayAnim ()
		{
			// 160 plus the facing digit selects the attack state for the current direction. Its
			// length in seconds, frame count times frame time, becomes the delay before the
			// strike.
			Anim2DState state = (Anim2DState)((int)160 + (int)(animCtrl.currentState) % 10);
			_timeCounter = 0;
			_activateTime = animCtrl.GetAnimData (state).frameImage.Count * animCtrl.GetAnimData (state).frameTime;
			animCtrl.ChangeState (state);
		}

		DirectionType _GetCurrentDirection ()
		{
			// The last digit of the state becomes the DirectionType. For example, a state ending
			// in 3 gives direction value 3.
			return (DirectionType)((int)animCtrl.currentState % 10);
		}

		/// <summary>
		/// Maps the signs of a movement vector to one of eight move states. A zero vector gives
		/// None.
		/// </summary>
		Anim2DState _CheckDirection (Vector2 unitV)
		{
			if (unitV.x > 0) {
				//右下
				if (unitV.y < 0) {
					return Anim2DState.MoveDownRight;
					//右
				} else if (unitV.y == 0) {
					return Anim2DState.MoveRight;
					//右上
				} else if (unitV.y > 0) {
					return Anim2DState.MoveUpRight;
				}
			}
			if (unitV.x == 0) {
				//上
				if (unitV.y > 0) {
					return Anim2DState.MoveUp;
					//没移动
				} else if (unitV.y == 0) {
					return Anim2DState.None;
					//下
				} else if (unitV.y < 0) {
					return Anim2DState.MoveDown;
				}
			}
			if (unitV.x < 0) {
				//左上
				if (unitV.y > 0) {
					return Anim2DState.MoveUpLeft;
					//左
				} else if (unitV.y == 0) {
					return Anim2DState.MoveLeft;
					//左下
				} else if (unitV.y < 0) {
					return Anim2DState.MoveDownLeft;
				}
			}
			return Anim2DState.None;
		}
	}
}
