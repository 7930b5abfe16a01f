/*
 * Holds string names for creature events and defines Death, a creature that follows one patient at
 * a time. The target setter keeps each patient's myFollower link in step with Death's own target.
 * When destroyed, Death tells PatientManager's death state that it is leaving. It also frees its
 * target by message, unless DestroyImmediately has turned that message off.
 */
namespace QuavaNix
{
	public sealed class CreatureEvent
	{
		/// <summary>
		/// string 消息名
		/// object[] 参数列表
		/// </summary>
		public const string ReBorn = "reBorn";
		public const string BeBorned = "beBorned";
		public const string BeAskedToWait = "beAskedToWait";
		public const string BeAskedEnter = "beAskedEnter";
		public const string BeAskedStartCure = "beAskedStartCure";
		public const string BeKickedOut = "beKickedOut";
		public const string QueueChanged = "queueChanged";
		public const string BeAskedToWork = "beAskedToWork";
		public const string BeToldPatientComeIn = "beToldPatientComeIn";
		public const string CureShouldEnd = "cureShouldEnd";
		public const string BeFired = "beFired";
		public const string BeInterrupt = "beInterrupt";
		public const string BeToldPatientDead = "beToldPatientDead";
	}

	public class Death : QuavaNixCreature
	{
		public Death ()
		{
		}

		public override Identity identity {
			get {
				return Identity.Death;
			}
		}

		QuavaNixPatient _target;
		/// <summary>
		/// Assigning a target clears the old patient's myFollower and points the new patient at
		/// this Death, so only the current target holds the link. Assigning null only releases the
		/// old one.
		/// </summary>
		public QuavaNixPatient target {
			get { return _target; }
			set {
				if (_target != null) {
					_target.myFollower = null;
				}
				_target = value;
				if (_target != null) {
					_target.myFollower = this;
				}
			}
		}

		protected override void OnBehaviorAwake ()
		{
			base.OnBehaviorAwake ();
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.DeathBehavior,Death>(this);
		}
		protected override void OnBehaviorStart ()
		{
			base.OnBehaviorStart ();
			// Depth handling for Death is tied to the shared object manager instead of a parent
			// found in the hierarchy.
			depthParent = QuavaNixObjManager.instance;
		}

		bool _doNotNoticePatient;
		protected override void OnObjDestroy ()
		{
			base.OnObjDestroy ();

			PatientManager.GetInstance ().deathState.DeathLeaving ();
			// The YOU_ARE_FREE_NOW message is skipped when there is no target or when
			// DestroyImmediately has set _doNotNoticePatient.
			if (target != null && !_doNotNoticePatient) {
				BehaviorTree.BehaviorMessageCenter.instance.SendMessage (target, new BehaviorTree.BehaviorMessageData (BehaviorTree.BehaviorMsgType.YOU_ARE_FREE_NOW), false);
			}
		}
		public void DestroyImmediately ()
		{
			// The flag is set before DestroyThisObj so that a later OnObjDestroy sends no free
			// message.
			_doNotNoticePatient = true;
			DestroyThisObj ();
		}
	}
}
